/*
 * Chooses facade-based or group-based configuration; FacadeBased is 0 and the default.
 */
namespace ZalnoTo.DomainModel
{
    public enum ConfigurationType
    {
        FacadeBased,
        GroupBased
    };
}
