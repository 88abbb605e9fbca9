/*
 * Defines numeric enums whose values match native Win32 Wi-Fi and IP helper constants, so they can
 * be passed to or read from unmanaged calls directly. Each enum fixes its underlying type so that
 * it has the width of the native field it maps to.
 */
using System;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    public enum Dot11AdBssType : short
    {
        Reserved = 0,
        NonApNonPcpDmgSta = 1,
        Pcp = 2,
        Ap = 3
    }

    [Flags]
    internal enum Dot11AuthAlgorithm : int
    {
        Dot11AuthAlgo80211Open = 1,
        Dot11AuthAlgo80211SharedKey = 2,
        Dot11AuthAlgoWpa = 3,
        Dot11AuthAlgoWpaPsk = 4,
        Dot11AuthAlgoWpaNone = 5,
        Dot11AuthAlgoRsna = 6,
        Dot11AuthAlgoRsnaPsk = 7,
        Dot11AuthAlgoIhvStart = Int32.MinValue + 0,
        Dot11AuthAlgoIhvEnd = -1
    }

    /// <summary>
    /// Only Infrastructure is given a value; Independent and Any follow implicitly as 2 and 3.
    /// </summary>
    public enum Dot11BssType : uint
    {
        Dot11BssTypeInfrastructure = 1,
        Dot11BssTypeIndependent,
        Dot11BssTypeAny,
    }

    [Flags]
    internal enum Dot11CipherAlgorithm : int
    {
        Dot11CipherAlgoNone = 0x00,
        Dot11CipherAlgoWep40 = 0x1,
        Dot11CipherAlgoTkip = 0x2,
        Dot11CipherAlgoCcmp = 0x4,
        Dot11CipherAlgoWep104 = 0x5,
        Dot11CipherAlgoWpaUseGroup = 0x100,
        Dot11CipherAlgoRsnUseGroup = 0x100,
        Dot11CipherAlgoWep = 0x101,
        Dot11CipherAlgoIhvStart = Int32.MinValue + 0,
        Dot11CipherAlgoIhvEnd = -1
    }

    internal enum Dot11PhyType : uint
    {
        Unknown = 0,
        Any = 0,
        Fhss = 1,
        Dsss = 2,
        IrBaseband = 3,
        Ofdm = 4,
        Hrdsss = 5,
        Erp = 6,
        /// <summary>
        /// The IHV range fills the top half of uint, from 0x80000000 through 0xffffffff.
        /// </summary>
        IhvStart = 0x80000000,
        IhvEnd = 0xffffffff
    }

    /// <summary>
    /// These are Win32 error codes. ERROR_BUFFER_OVERFLOW is how the adapter-address query reports
    /// that the supplied buffer was too small.
    /// </summary>
    public enum ERROR : uint
    {
        ERROR_SUCCESS = 0,
        ERROR_NO_DATA = 232,
        ERROR_BUFFER_OVERFLOW = 111,
        ERROR_INVALID_PARAMETER = 87,
    }

    public enum FAMILY : uint
    {
        AF_INET = 2,
        AF_INET6 = 23,
        AF_UNSPEC = 0
    }

    /// <summary>
    /// Bit flags for the adapter-address query, combined with bitwise OR; for example
    /// SKIP_DNS_SERVER | INCLUDE_GATEWAYS gives 0x0088.
    /// </summary>
    public enum FLAGS : uint
    {
        GAA_FLAG_SKIP_UNICAST = 0x0001,
        GAA_FLAG_SKIP_ANYCAST = 0x0002,
        GAA_FLAG_SKIP_MULTICAST = 0x0004,
        GAA_FLAG_SKIP_DNS_SERVER = 0x0008,
        GAA_FLAG_INCLUDE_PREFIX = 0x0010,
        GAA_FLAG_SKIP_FRIENDLY_NAME = 0x0020,
        GAA_FLAG_INCLUDE_GATEWAYS = 0x0080,
    }

    /// <summary>
    /// Values run implicitly from Up = 1 to LowerLayerDown = 7.
    /// </summary>
    public enum IF_OPER_STATUS : uint
    {
        IfOperStatusUp = 1,
        IfOperStatusDown,
        IfOperStatusTesting,
        IfOperStatusUnknown,
        IfOperStatusDormant,
        IfOperStatusNotPresent,
        IfOperStatusLowerLayerDown
    }
}
