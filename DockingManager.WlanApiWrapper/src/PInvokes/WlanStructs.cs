/*
 * Managed mirrors of Native Wifi structs and enums, laid out sequentially so Marshal can copy them
 * to and from wlanapi.dll buffers. Field order and fixed sizes must match the native definitions.
 * The structs that carry strings use Unicode, so a 256-character name takes 512 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    /// <summary>
    /// Numbered to match the native state values, so casting a raw uint gives the right member.
    /// </summary>
    internal enum WLAN_INTERFACE_STATE : uint
    {
        NotReady = 0,
        Connected = 1,
        AdHocNetworkFormed = 2,
        Disconnecting = 3,
        Disconnected = 4,
        Associating = 5,
        Discovering = 6,
        Authenticating = 7
    }

    internal enum WLAN_INTF_OPCODE : uint
    {
        /// <summary>
        /// Only the current-connection opcode is named; WlanQueryInterface with it returns
        /// WLAN_CONNECTION_ATTRIBUTES.
        /// </summary>
        CurrentConnection = 7
    }

    internal struct DOT11_SSID
    {
        /// <summary>
        /// Only the first uSSIDLength bytes of ucSSID count: with length 4, bytes 0 to 3 of the 32
        /// hold the SSID.
        /// </summary>
        internal uint uSSIDLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        internal byte[] ucSSID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WLAN_INTERFACE_INFO
    {
        internal Guid InterfaceGuid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        internal string strInterfaceDescription;
        internal WLAN_INTERFACE_STATE isState;
    }

    internal struct WLAN_RATE_SET
    {
        internal uint uRateSetLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
        internal ushort[] usRateSet;
    }

    internal struct WLAN_BSS_ENTRY
    {
        internal DOT11_SSID dot11Ssid;
        internal uint uPhyId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        internal byte[] dot11Bssid;
        internal Dot11BssType dot11BssType;
        internal Dot11PhyType dot11BssPhyType;
        /// <summary>
        /// lRssi is in dBm, and uLinkQuality runs from 0 to 100.
        /// </summary>
        internal int lRssi;
        internal uint uLinkQuality;
        internal byte bInRegDomain;
        internal ushort usBeaconPeriod;
        internal ulong ullTimestamp;
        internal ulong ullHostTimestamp;
        internal ushort usCapabilityInformation;
        internal uint ulChCenterFrequency;
        internal WLAN_RATE_SET wlanRateSet;
        /// <summary>
        /// ulIeOffset counts from the start of this entry, where ulIeSize bytes of information
        /// elements follow.
        /// </summary>
        internal uint ulIeOffset;
        internal uint ulIeSize;
    }

    internal struct WLAN_NOTIFICATION_DATA
    {
        internal uint NotificationSource;
        internal uint NotificationCode;
        internal Guid InterfaceGuid;
        internal uint dwDataSize;
        /// <summary>
        /// pData points to dwDataSize bytes whose type depends on NotificationSource and
        /// NotificationCode.
        /// </summary>
        internal IntPtr pData;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WLAN_CONNECTION_NOTIFICATION_DATA
    {
        internal uint wlanConnectionMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        internal string strProfileName;
        internal DOT11_SSID dot11Ssid;
        internal Dot11BssType dot11BssType;
        /// <summary>
        /// A native BOOL held as int: any nonzero value means security is enabled.
        /// </summary>
        internal int bSecurityEnabled;
        internal uint wlanReasonCode;
        internal uint dwFlags;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WLAN_CONNECTION_PARAMETERS
    {
        internal uint wlanConnectionMode;
        /// <summary>
        /// Marshalled as a pointer to a Unicode string that lives only for the duration of the
        /// call.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string strProfile;
        internal IntPtr pDot11Ssid;
        internal IntPtr pDesiredBssidList;
        internal Dot11BssType dot11BssType;
        internal uint dwFlags;
    }

    internal struct WLAN_ASSOCIATION_ATTRIBUTES
    {
        internal DOT11_SSID dot11Ssid;
        internal Dot11BssType dot11BssType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        internal byte[] dot11Bssid;
        internal Dot11PhyType dot11PhyType;
        internal uint uDot11PhyIndex;
        internal uint wlanSignalQuality;
        /// <summary>
        /// Receive and transmit rates are in kbps.
        /// </summary>
        internal uint ulRxRate;
        internal uint ulTxRate;
    }

    internal struct WLAN_SECURITY_ATTRIBUTES
    {
        internal int bSecurityEnabled;
        internal int bOneXEnabled;
        internal Dot11AuthAlgorithm dot11AuthAlgorithm;
        internal Dot11CipherAlgorithm dot11CipherAlgorithm;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WLAN_CONNECTION_ATTRIBUTES
    {
        internal WLAN_INTERFACE_STATE isState;
        internal uint wlanConnectionMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        internal string strProfileName;
        internal WLAN_ASSOCIATION_ATTRIBUTES wlanAssociationAttributes;
        internal WLAN_SECURITY_ATTRIBUTES wlanSecurityAttributes;
    }
}
