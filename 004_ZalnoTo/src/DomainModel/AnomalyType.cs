/*
 * Classifies anomalies; implicit numbering runs from State at 0 to Time at 9.
 */
namespace ZalnoTo.DomainModel
{
    public enum AnomalyType
    {
        State,
        BuCoError,
        IPIOError,
        SensorError,
        ActuatorError,
        HardwareError,
        Configuration,
        Function,
        Service,
        Time,
    }
}
