/*
 * Mirrors the native adapter-address record field by field in sequential order. Marshaling a
 * native pointer into it yields one adapter's names, hardware address bytes, status, metrics and
 * pointers to its address lists. Field order and sizes must match the native layout exactly:
 * inserting, removing or reordering a field shifts every later offset.
 */
using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    public struct IP_ADAPTER_ADDRESSES
    {
        public InterfaceIndex IfIndex;
        /// <summary>
        /// Points to the next adapter record in the native list; IntPtr.Zero ends the list.
        /// </summary>
        public IntPtr Next;
        [MarshalAs(UnmanagedType.LPStr)]
        public String AdapterName;
        public IntPtr FirstUnicastAddress;
        public IntPtr FirstAnycastAddress;
        public IntPtr FirstMulticastAddress;
        public IntPtr FirstDnsServerAddress;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String DnsSuffix;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String Description;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String FriendlyName;
        /// <summary>
        /// Always 8 bytes long. Only the first PhysicalAddressLength bytes hold the hardware
        /// address, for example 6 for an Ethernet MAC.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] PhysicalAddress;
        public UInt32 PhysicalAddressLength;
        public UInt32 Flags;
        public UInt32 Mtu;
        public IF_TYPE IfType;
        public IF_OPER_STATUS OperStatus;
        /// <summary>
        /// Kept private, but it still occupies its slot and so preserves the offsets of the fields
        /// after it.
        /// </summary>
        private UInt32 Ipv6IfIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public UInt32[] ZoneIndices;
        public IntPtr FirstPrefix;
        public UInt64 TransmitLinkSpeed;
        public UInt64 ReceiveLinkSpeed;
        public IntPtr FirstWinsServerAddress;
        public IntPtr FirstGatewayAddress;
        public UInt32 Ipv4Metric;
        public UInt32 Ipv6Metric;
        public UInt64 Luid;
        public SOCKET_ADDRESS Dhcpv4Server;
        public UInt32 CompartmentId;
        public Guid NetworkGuid;
        public NET_IF_CONNECTION_TYPE ConnectionType;
        public TUNNEL_TYPE TunnelType;
        public SOCKET_ADDRESS Dhcpv6Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130)]
        public Byte[] Dhcpv6ClientDuid;
        public UInt32 Dhcpv6ClientDuidLength;
        public UInt32 Dhcpv6Iaid;
        public IntPtr FirstDnsSuffix;
    }
}
