/*
 * Lists local timer actions None, Reset and Disable, numbered 0 to 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionTimerLocalAction
    {
        None,
        Reset,
        Disable,
    }
}
