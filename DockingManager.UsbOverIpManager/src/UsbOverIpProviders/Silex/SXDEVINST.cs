/*
 * Holds one device instance id, marshaled as a pointer to an ANSI string rather than inline
 * characters.
 */
using System.Runtime.InteropServices;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    [StructLayout(LayoutKind.Sequential,Pack = 1)]
    internal struct SXDEVINST
    {
        /// <summary>
        /// Device instance id
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        internal string lpszInstanceId;
    }
}
