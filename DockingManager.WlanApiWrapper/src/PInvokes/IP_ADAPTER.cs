/*
 * Declares fixed-width interop types used inside native adapter records: an overlaid 8-byte index
 * header, plus enums for suffix origin, connection type and tunnel type.
 */
using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    /// <summary>
    /// Alignment covers all 8 bytes, with Length at offset 0 and Index at offset 4 overlapping it;
    /// on little-endian x86/x64, Length 0x10 with Index 3 reads back as Alignment
    /// 0x0000000300000010.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct InterfaceIndex
    {
        [FieldOffset(0)]
        public UInt64 Alignment;
        [FieldOffset(0)]
        public UInt32 Length;
        [FieldOffset(4)]
        public UInt32 Index;
    }

    public enum IP_SUFFIX_ORIGIN : uint
    {
        IpSuffixOriginOther = 0,
        IpSuffixOriginManual,
        IpSuffixOriginWellKnown,
        IpSuffixOriginDhcp,
        IpSuffixOriginLinkLayerAddress,
        IpSuffixOriginRandom,
    }

    public enum NET_IF_CONNECTION_TYPE : uint
    {
        NET_IF_CONNECTION_DEDICATED = 1,
        NET_IF_CONNECTION_PASSIVE,
        NET_IF_CONNECTION_DEMAND,
        NET_IF_CONNECTION_MAXIMUM
    }

    public enum TUNNEL_TYPE : uint
    {
        TUNNEL_TYPE_NONE = 0,
        TUNNEL_TYPE_OTHER = 1,
        TUNNEL_TYPE_DIRECT = 2,
        TUNNEL_TYPE_6TO4 = 11,
        TUNNEL_TYPE_ISATAP = 13,
        TUNNEL_TYPE_TEREDO = 14,
        TUNNEL_TYPE_IPHTTPS = 15,
    }
}
