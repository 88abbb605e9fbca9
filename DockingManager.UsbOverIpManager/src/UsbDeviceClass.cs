/*
 * Maps USB class codes to names. The ushort base lets a raw class code, such as SXUSBDEVICE.Class,
 * be cast to this enum directly. A code that is not listed still casts, but it matches no named
 * member.
 */
namespace DockingManager.UsbOverIpManager
{
    /// <summary>
    /// http://www.usb.org/developers/defined_class/
    /// </summary>
    public enum UsbDeviceClass : ushort
    {
        BaseClass = 0x00,
        Audio = 0x01,
        Communications = 0x02,
        HID = 0x03,
        Physical = 0x05,
        Image = 0x06,
        Printer = 0x07,
        MassStorage = 0x08,
        HUB = 0x09,
        CdcData = 0x0A,
        SmartCard = 0x0B,
        ContentSecurity = 0x0D,
        Video = 0x0E,
        PersonalHealthCare = 0x0F,
        AudioVideoDevices = 0x10,
        BillBoardDevice = 0x11,
        DiagnosticDevice = 0xDC,
        WirelessController = 0xE0,
        Miscellaneous = 0xEF,
        ApplicationSpecific = 0xFE,
        VendorSpecific = 0xFF
    }
}
