/*
 * Describes one dock USB server and converts to and from the native SXPSERVER. The internal
 * constructor turns dwIp into an IPAddress and formats the node address as colon separated hex, so
 * bytes 00 1A 2B become "00:1A:2B". The cast packs IpAddress back into dwIp.
 */
using System;
using System.Linq;
using System.Net;
using DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex;

namespace DockingManager.UsbOverIpManager
{
    public class UsbServer
    {
        public byte[] MacAddressBytes;
        public IPAddress IpAddress;
        public string MachineType;
        public string HostName;
        public string MacAddress = string.Empty;

        public UsbServer()
        { }

        internal UsbServer(SXPSERVER server)
        {
            MacAddressBytes = server.bNodeaddr;
            IpAddress = new IPAddress(server.dwIp);
            MachineType = server.szMachineType;
            HostName = server.szHostName;
            if (server.bNodeaddr != null)
            {
                MacAddress = string.Join(":", server.bNodeaddr.Select(b => b.ToString("X2")));
            }
        }

        public static explicit operator SXPSERVER(UsbServer server)
        {
            // A null MacAddressBytes is sent as a zeroed array of MacLen bytes. IpAddress must be
            // set, or GetAddressBytes throws.
            return new SXPSERVER
            {
                bNodeaddr = server.MacAddressBytes ?? new byte[SilexConstants.MacLen],
                dwIp = BitConverter.ToUInt32(server.IpAddress.GetAddressBytes(), 0),
                szMachineType = server.MachineType,
                szHostName = server.HostName
            };
        }
    }
}
