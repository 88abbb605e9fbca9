/*
 * Plain structs for what a dock advertises in a network entry: its service parameters and the USB
 * devices it reports. DockId and ClientIpAddress turn raw byte arrays into readable forms when
 * read, and store nothing.
 */
using System;
using System.Net;
using System.Text;

namespace DockingManager
{
    public struct AthDockSvcParams
    {
        public String SxVersion;
        public String DockName;
        public UInt16 UsbIpdTcpPort;
        public UInt16 DsmTcpPort;
        public Byte[] UniqueId;

        /// <summary>
        /// Formats each UniqueId byte as two upper-case hex digits followed by ':', then drops the
        /// final ':'. For example, bytes {0x0A, 0xFF} give "0A:FF". UniqueId must be non-null and
        /// hold at least one byte.
        /// </summary>
        public String DockId
        {
            get
            {
                StringBuilder dockStr = new StringBuilder();
                for (int i = 0 ; i < UniqueId.Length ; i++)
                {
                    dockStr.AppendFormat("{0:X2}:", UniqueId[i]);
                }
                dockStr.Remove(dockStr.Length - 1, 1); // remove the last ':'
                return dockStr.ToString();
            }
        }

        public DockDevicesInfo[] DockDevices;
    }
    public struct DockDevicesInfo
    {
        public UInt16 Vid;
        public UInt16 Pid;
        public Byte Cid;

        /// <summary>
        /// Builds a new IPAddress from InUseByWhom on each read. A 4-byte array gives an IPv4
        /// address and a 16-byte array an IPv6 one; any other length is rejected by IPAddress.
        /// </summary>
        public IPAddress ClientIpAddress
        {
            get
            {
                return new IPAddress(InUseByWhom);
            }
        }
        public Byte[] InUseByWhom;
    }
}
