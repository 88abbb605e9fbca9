using System.Runtime.InteropServices;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    /// <summary>
    /// Pack = 1 and this field order must match the native layout, because the struct is passed by
    /// ref to sxuptp.dll and read back from its enumeration buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SXPSERVER
    {
        /// <summary>
        /// Silex server mac address
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SilexConstants.MacLen)]
        internal byte[] bNodeaddr;

        /// <summary>
        /// Silex server IP address
        /// </summary>
        internal uint dwIp;

        /// <summary>
        /// Silex server device type
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_MACHINE)]
        internal string szMachineType;

        /// <summary>
        /// Silex server host name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SilexConstants.SXUPTP_HOSTNAME)]
        internal string szHostName;
    }
}
