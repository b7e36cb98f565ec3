/*
 * Lists command states coded 0 to 8, plus All at -1, outside that range.
 */
namespace ZalnoTo.DomainModel
{
    public enum CommandStateType
    {
        All = -1,
        Auto = 0,
        Comfort = 1,
        Local = 2,
        Security = 3,
        Error = 4,
        Block = 5,
        Alarm = 6,
        LocalDisable = 7,
        LocalReset = 8,
    }
}
