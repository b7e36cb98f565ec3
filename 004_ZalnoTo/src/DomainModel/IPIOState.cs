/*
 * Lists IPIO states, with Unknown at 0 and IOError at 5.
 */
namespace ZalnoTo.DomainModel
{
    public enum IPIOState
    {
        Unknown = 0,
        Init = 1,
        FirmwareUpgrade = 2,
        Ok = 3,
        Rebooting = 4,
        IOError = 5
    };
}
