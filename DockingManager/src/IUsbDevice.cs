/*
 * Declares the name, busy and docked state of a USB device; UsbDevice implements it.
 */
namespace DockingManager
{
    public interface IUsbDevice
    {
        string DeviceName { get; set; }
        bool IsBusy { get; set; }
        bool IsDocked { get; set; }
    }
}
