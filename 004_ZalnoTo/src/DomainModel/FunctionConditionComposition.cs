/*
 * Names how condition inputs are composed; Max is 0 and the default.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionConditionComposition
    {
        Max,
        Min,
        Average,
        MaxOfAvailable
    }
}
