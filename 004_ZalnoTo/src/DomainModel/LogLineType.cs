/*
 * Lists log line categories with explicit codes from System at 0 to Debug at 5.
 */
namespace ZalnoTo.DomainModel
{
    public enum LogLineType
    {
        System = 0,
        Error = 1,
        ErrorReset = 2,
        Function = 3,
        Actuator = 4,
        Debug = 5
    };
}
