/*
 * Lists yearly period options, from EveryDay at 0 to SpecificDate at 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum TimePeriodYearlyType
    {
        EveryDay,
        SpecificDay,
        SpecificDate
    }
}
