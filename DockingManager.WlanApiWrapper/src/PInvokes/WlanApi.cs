/*
 * Declares the Native Wifi entry points and the callback type the wrapper uses. Each call needs a
 * client handle from WlanOpenHandle, which WlanCloseHandle releases. Functions that return memory
 * through an out IntPtr allocate native buffers that must be released with WlanFreeMemory;
 * examples are WlanEnumInterfaces, WlanGetNetworkBssList, WlanQueryInterface and WlanGetProfile.
 * The uint results are Win32 error codes, where 0 means success.
 */
using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    /// <summary>
    /// Native code calls this with the notification data and the context pointer given at
    /// registration. The managed delegate must stay referenced while it is registered, or the
    /// garbage collector may collect it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    internal delegate void WlanNotificationCallback(IntPtr notificationData, IntPtr context);

    /// <summary>
    /// Native Wifi (wlanapi.dll) functions used by the wrapper.
    /// </summary>
    internal static class WlanApi
    {
        private const string WlanApiDll = "wlanapi.dll";

        [DllImport(WlanApiDll)]
        internal static extern uint WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanEnumInterfaces(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);

        /// <summary>
        /// dwNotifSource selects the notification sources; the sources registered before this call
        /// are written to pdwPrevNotifSource.
        /// </summary>
        [DllImport(WlanApiDll)]
        internal static extern uint WlanRegisterNotification(IntPtr hClientHandle, uint dwNotifSource, bool bIgnoreDuplicate,
            WlanNotificationCallback funcCallback, IntPtr pCallbackContext, IntPtr pReserved, out uint pdwPrevNotifSource);

        /// <summary>
        /// Only requests a scan and returns at once; the results are announced later through a
        /// notification.
        /// </summary>
        [DllImport(WlanApiDll)]
        internal static extern uint WlanScan(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pDot11Ssid, IntPtr pIeData, IntPtr pReserved);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanGetNetworkBssList(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pDot11Ssid,
            Dot11BssType dot11BssType, bool bSecurityEnabled, IntPtr pReserved, out IntPtr ppWlanBssList);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanQueryInterface(IntPtr hClientHandle, ref Guid pInterfaceGuid, WLAN_INTF_OPCODE opCode,
            IntPtr pReserved, out uint pdwDataSize, out IntPtr ppData, IntPtr pWlanOpcodeValueType);

        [DllImport(WlanApiDll, CharSet = CharSet.Unicode)]
        internal static extern uint WlanGetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName,
            IntPtr pReserved, out IntPtr pstrProfileXml, IntPtr pdwFlags, IntPtr pdwGrantedAccess);

        /// <summary>
        /// bOverwrite replaces an existing profile of the same name. On failure, pdwReasonCode
        /// gives the reason.
        /// </summary>
        [DllImport(WlanApiDll, CharSet = CharSet.Unicode)]
        internal static extern uint WlanSetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, string strProfileXml,
            string strAllUserProfileSecurity, bool bOverwrite, IntPtr pReserved, out uint pdwReasonCode);

        [DllImport(WlanApiDll, CharSet = CharSet.Unicode)]
        internal static extern uint WlanDeleteProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanConnect(IntPtr hClientHandle, ref Guid pInterfaceGuid, ref WLAN_CONNECTION_PARAMETERS pConnectionParameters, IntPtr pReserved);

        [DllImport(WlanApiDll)]
        internal static extern uint WlanDisconnect(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved);

        [DllImport(WlanApiDll)]
        internal static extern void WlanFreeMemory(IntPtr pMemory);
    }
}
