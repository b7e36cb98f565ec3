/*
 * Lists actions on function errors, from Ignore at 0 to FireAlarm at 4.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionErrorAction
    {
        Ignore,
        MinorError,
        MajorAlarm,
        KeyLock,
        FireAlarm
    }
}
