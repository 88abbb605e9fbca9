/*
 * Native message record with sequential layout and Pack = 1, so there is no padding. It holds a
 * ushort message code, two 64-character inline names, a uint server IP, a 6-byte MAC array, vendor
 * and product ids, device name, location and a remaining-time count. Field order and sizes must
 * match the native side byte for byte.
 */
using System.Runtime.InteropServices;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SRUINFO
    {
        internal uint dwSize;
        [MarshalAs(UnmanagedType.U2)]
        internal DisconnectRequestMessage wMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        internal string szMyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        internal string szDestName;
        internal uint dwSrvIp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SilexConstants.MacLen)]
        internal byte[] bNodeaddr;
        internal ushort wVid;
        internal ushort wPid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_DEVICE)]
        internal string szDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_LOCATION)]
        internal string szLocation;
        internal uint dwRemainingTime;
    }
}
