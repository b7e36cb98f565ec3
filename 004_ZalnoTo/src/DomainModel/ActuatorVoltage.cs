/*
 * Lists supply voltages, with Unknown at 0 as the default value.
 */
namespace ZalnoTo.DomainModel
{
    public enum ActuatorVoltage
    {
        Unknown = 0,
        V120 = 1,
        V230 = 2,
    }
}
