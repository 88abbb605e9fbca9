/*
 * SOCKADDR spans 16 bytes, a 2-byte family followed by 14 data bytes; SOCKET_ADDRESS points to one
 * and gives its length.
 */
using System;
using System.Runtime.InteropServices;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    public struct SOCKADDR
    {
        public UInt16 sa_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public Byte[] sa_data;
    }

    public struct SOCKET_ADDRESS
    {
        public IntPtr lpSockAddr;
        public Int32 iSockaddrLength;
    }
}
