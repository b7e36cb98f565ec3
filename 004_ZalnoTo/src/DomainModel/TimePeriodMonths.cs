/*
 * Lists months numbered from 0, so January is 0 and December 11, one below calendar month numbers.
 */
namespace ZalnoTo.DomainModel
{
    public enum TimePeriodMonths
    {
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
