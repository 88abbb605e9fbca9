/*
 * Wraps the native sxuptp.dll calls in managed methods that turn the library's status codes into
 * null, false or a status value. A native call counts as successful only when it returns 0.
 * EnumServers and EnumDevices share Enumerate, which calls the native enumerator twice: first to
 * learn the count, then to fill an unmanaged buffer that it allocates and always frees.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    /// <summary>
    /// Calls the Silex SX Virtual Link client library (the Sxuptp functions) that talks to the docks' USB servers.
    /// </summary>
    internal class SilexWrapper
    {
        private const string SilexLibrary = "sxuptp.dll";
        private const int SxSuccess = 0;

        [DllImport(SilexLibrary)]
        private static extern int SxuptpGetServerInfo(uint dwIp, out SXPSERVER server);

        [DllImport(SilexLibrary)]
        private static extern int SxuptpEnumServers(IntPtr servers, ref uint count);

        [DllImport(SilexLibrary)]
        private static extern int SxuptpEnumDevices(uint dwIp, IntPtr devices, ref uint count);

        [DllImport(SilexLibrary)]
        private static extern int SxuptpConnectDevice(ref SXPSERVER server, ref SXUSBDEVICE device);

        [DllImport(SilexLibrary)]
        private static extern int SxuptpDisconnectDevice(ref SXPSERVER server, ref SXUSBDEVICE device);

        [DllImport(SilexLibrary)]
        private static extern int SxuptpGetDeviceStatus(ref SXPSERVER server, ref SXUSBDEVICE device, out uint status);

        [DllImport(SilexLibrary, CharSet = CharSet.Ansi)]
        private static extern int SxuptpGetDeviceInstance(uint dwIp, string location, IntPtr devInst);

        /// <summary>
        /// Returns null rather than a default struct when the native call fails, so callers can
        /// tell a failure from a real server.
        /// </summary>
        public SXPSERVER? GetDeviceServerInfo(uint ip)
        {
            SXPSERVER server;
            if (SxuptpGetServerInfo(ip, out server) != SxSuccess)
            {
                return null;
            }
            return server;
        }

        /// <param name="serverIps">The servers to keep; null keeps every server found.</param>
        public SXPSERVER[] EnumServers(uint[] serverIps)
        {
            var servers = Enumerate<SXPSERVER>((IntPtr buffer, ref uint count) => SxuptpEnumServers(buffer, ref count));
            // A failed native enumeration comes back as null here, not as an empty array.
            if (servers == null || serverIps == null)
            {
                return servers;
            }
            // Matches on exact dwIp values; an empty serverIps array yields an empty result.
            return servers.Where(s => serverIps.Contains(s.dwIp)).ToArray();
        }

        public SXUSBDEVICE[] EnumDevices(uint ip)
        {
            return Enumerate<SXUSBDEVICE>((IntPtr buffer, ref uint count) => SxuptpEnumDevices(ip, buffer, ref count));
        }

        public bool ConnectDevice(SXPSERVER server, SXUSBDEVICE device)
        {
            return SxuptpConnectDevice(ref server, ref device) == SxSuccess;
        }

        public bool DisconnectDevice(SXPSERVER server, SXUSBDEVICE device)
        {
            return SxuptpDisconnectDevice(ref server, ref device) == SxSuccess;
        }

        public UsbDeviceStatus GetDeviceStatus(SXPSERVER server, SXUSBDEVICE device)
        {
            uint status;
            // Any native failure is reported as CommunicationFault. Otherwise the raw number is
            // cast to UsbDeviceStatus unchecked, so unknown codes pass through as unnamed values.
            if (SxuptpGetDeviceStatus(ref server, ref device, out status) != SxSuccess)
            {
                return UsbDeviceStatus.CommunicationFault;
            }
            return (UsbDeviceStatus)status;
        }

        public string GetDeviceInstance(uint ip, string location)
        {
            // The buffer is sized for one SXDEVINST and freed in finally on every path, including
            // the failure return.
            var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SXDEVINST)));
            try
            {
                if (SxuptpGetDeviceInstance(ip, location, buffer) != SxSuccess)
                {
                    return null;
                }
                // Only the instance id string is copied out; it is read here because the buffer is
                // freed right after.
                return ((SXDEVINST)Marshal.PtrToStructure(buffer, typeof(SXDEVINST))).lpszInstanceId;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private delegate int EnumFunction(IntPtr buffer, ref uint count);

        private static T[] Enumerate<T>(EnumFunction enumFunction)
        {
            uint count = 0;
            // The first call passes no buffer, and the count it writes back sizes the allocation.
            // If this call fails, null is returned and nothing is allocated.
            if (enumFunction(IntPtr.Zero, ref count) != SxSuccess)
            {
                return null;
            }
            var size = Marshal.SizeOf(typeof(T));
            // Allocates at least one element, so a zero count never asks for zero bytes. With
            // count 3 and a 20-byte struct, this reserves 60 bytes.
            var buffer = Marshal.AllocHGlobal((int)Math.Max(count, 1) * size);
            try
            {
                // The second call rewrites count, and the array below is built from that updated
                // value.
                if (enumFunction(buffer, ref count) != SxSuccess)
                {
                    return null;
                }
                // Each element is copied out from offset i times size, so the third starts at
                // 2*size, before finally frees the buffer.
                return Enumerable.Range(0, (int)count)
                    .Select(i => (T)Marshal.PtrToStructure(buffer + i * size, typeof(T)))
                    .ToArray();
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
