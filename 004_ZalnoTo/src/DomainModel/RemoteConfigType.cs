/*
 * Chooses a remote configuration style: Standard at 0 or Scenario at 1.
 */
namespace ZalnoTo.DomainModel
{
    public enum RemoteConfigType
    {
        Standard,
        Scenario
    }
}
