/*
 * Tracks configuration state; NotLoaded is 0, so it is the default value.
 */
namespace ZalnoTo.DomainModel
{
    public enum ConfigurationState
    {
        NotLoaded,
        Virgin,
        FullyConfigured
    };
}
