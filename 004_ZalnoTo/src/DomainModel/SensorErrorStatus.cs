/*
 * Lists sensor error states; Ok is 0 and the rest follow implicitly to NotConnected at 7.
 */
namespace ZalnoTo.DomainModel
{
    public enum SensorErrorStatus
    {
        Ok,
        Error,
        SensorUnknown,
        IPIOUnknown,
        IPIONoResult,
        Shorted,
        WrongConnected,
        NotConnected
    }
}
