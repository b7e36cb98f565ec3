/*
 * Lists condition operators; None is last at 8, while AlwaysTrue at 0 is the default.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionConditionOperator
    {
        AlwaysTrue,
        AlwaysFalse,
        Equals,
        NotEquals,
        AboveOrEqual,
        BelowOrEqual,
        ToleranceVal,
        ToleranceDeg,
        None
    }
}
