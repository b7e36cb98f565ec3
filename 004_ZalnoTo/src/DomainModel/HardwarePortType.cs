/*
 * Lists hardware port kinds, numbered implicitly from SERIAL_RS232 at 0 to LIBUSB at 3.
 */
namespace ZalnoTo.DomainModel
{
    public enum HardwarePortType
    {
        SERIAL_RS232,
        SERIAL_RS485,
        USBSERIAL,
        LIBUSB,
    }
}
