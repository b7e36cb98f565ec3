/*
 * Lists remote kinds; Unknown is last at 7, so the default is IO_1W.
 */
namespace ZalnoTo.DomainModel
{
    public enum RemoteType
    {
        IO_1W,
        Virtual,
        SmartSwitch3,
        SmartSwitch6,
        ISBRemote,
        ISBKeySwitch,
        SmartSwitch3RTS,
        Unknown
    }
}
