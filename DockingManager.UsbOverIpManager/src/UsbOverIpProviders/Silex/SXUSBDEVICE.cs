/*
 * Packed native device record produced by Silex enumeration. It carries port and device names,
 * location, vendor, product, class and status codes, and IpPc. The provider treats a nonzero IpPc
 * as a device that is already connected.
 */
using System.Runtime.InteropServices;
using DockingManager.UsbOverIpManager.UsbOverIpProviders.UsbRedirector;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SXUSBDEVICE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_PORT)]
        internal string PortName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_DEVICE)]
        internal string DeviceName;
        internal uint IpPc;
        internal ushort Status;
        internal ushort Vid;
        internal ushort Pid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_LOCATION)]
        internal string Location;
        internal ushort Class;
    }
}
