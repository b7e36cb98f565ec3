/*
 * Lists group kinds; Hidden is 0, so it is the default value.
 */
namespace ZalnoTo.DomainModel
{
    public enum GroupType
    {
        Hidden,
        Building,
        Facade,
        Security,
        Local,
        Comfort,
        SceneEnergySave
    }
}
