/*
 * Lists function categories, numbered implicitly from Comfort at 0 to Timer at 4.
 */
namespace ZalnoTo.DomainModel
{
    public enum FunctionType
    {
        Comfort,
        Security,
        BuildingSecurity,
        BuildingComfort,
        Timer
    }
}
