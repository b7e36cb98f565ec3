/*
 * Lists hardware kinds, numbered implicitly from USBIO at 0 to SDN at 7.
 */
namespace ZalnoTo.DomainModel
{
    public enum HardwareType
    {
        USBIO,
        SERIALIO,
        OSB1,
        OSB2,
        ISB1,
        ISB2,
        USB_1W,
        SDN,
    }
}
