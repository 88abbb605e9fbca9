/*
 * Names the two USB-over-IP back ends: Silex and UsbRedirector.
 */
namespace DockingManager.UsbOverIpManager
{
    internal enum UsbOverIpProvider
    {
        Silex,
        UsbRedirector,
    }
}
