/*
 * Lays out a fixed 128-byte block in sequence: a 64-byte passphrase, three uint fields and 52
 * reserved bytes.
 */
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    internal struct ProfileExtensionData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        internal byte[] Passphrase;
        internal uint bValidPassword;
        internal uint Version;
        internal uint Crc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52)]
        internal byte[] Reserved;
    }
}
