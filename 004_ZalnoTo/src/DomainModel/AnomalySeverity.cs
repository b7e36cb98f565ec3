/*
 * Ranks anomaly severity; implicit numbering makes Error 0, so it is the default.
 */
namespace ZalnoTo.DomainModel
{
    public enum AnomalySeverity
    {
        Error,
        Warning,
        Information,
        None
    }
}
