/*
 * Describes a discovered USB server: network addresses, host name and machine type. MacAddress
 * starts empty; the other fields start null.
 */
using System.Net;

namespace DockingManager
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
    }
}
