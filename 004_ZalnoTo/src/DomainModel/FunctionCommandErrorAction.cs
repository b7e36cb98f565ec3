/*
 * Lists error actions for function commands; None is 0 and the default.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionCommandErrorAction
    {
        None,
        FireAlarm,
        MajorAlarm
    }
}
