/*
 * Lists IPIO result codes; Ok is 0, then Timeout 1 and HardwareError 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum IPIOStatus
    {
        Ok = 0,
        Timeout,
        HardwareError,
    }
}
