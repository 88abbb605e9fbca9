using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    /// <summary>
    /// IP Helper (iphlpapi.dll) functions used by the wrapper.
    /// </summary>
    internal static class IpHelperApi
    {
        /// <summary>
        /// Call it once with a null buffer to learn the size, then again with a buffer of that
        /// size.
        /// </summary>
        [DllImport("iphlpapi.dll")]
        internal static extern ERROR GetAdaptersAddresses(FAMILY family, FLAGS flags, IntPtr reserved, IntPtr pAdapterAddresses, ref uint pOutBufLen);
    }
}
