/*
 * Lists script kinds, with None at 0 as the default value.
 */
namespace ZalnoTo.DomainModel
{
    public enum ScriptType
    {
        None,
        Config,
        Remote,
        SmartSwitch,
        WebRemote,
        Include
    }
}
