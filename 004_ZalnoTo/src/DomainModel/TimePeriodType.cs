/*
 * Lists time period kinds Daily, Weekly, Yearly and Dates, numbered 0 to 3.
 */
namespace ZalnoTo.DomainModel
{
    public enum TimePeriodType
    {
        Daily,
        Weekly,
        Yearly,
        Dates
    }
}
