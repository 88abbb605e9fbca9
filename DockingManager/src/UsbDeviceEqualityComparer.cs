/*
 * Treats two USB devices as the same when their port names match up to the first ':'. The
 * interface part after the colon is ignored, so several interfaces of one device compare equal.
 * Hashing uses the same prefix, so the comparer works with Distinct and HashSet.
 */
using System.Collections.Generic;
using System.Linq;

namespace DockingManager
{
    public class UsbDeviceEqualityComparer : IEqualityComparer<UsbDevice>
    {
        public bool Equals(UsbDevice x, UsbDevice y)
        {
            var xPort = GetPort(x);
            var yPort = GetPort(y);
            // A device whose PortName is blank or has no ':' equals no device at all, including
            // another device with the same PortName.
            if (xPort == null || yPort == null)
            {
                return false;
            }
            return xPort.Equals(yPort);
        }

        public int GetHashCode(UsbDevice obj)
        {
            // Devices with no port prefix all hash to 0, matching the rule that they are never
            // equal.
            return GetPort(obj)?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// The port part of the port name (before the ':' of the interface), or null without one.
        /// </summary>
        private static string GetPort(UsbDevice device)
        {
            if (string.IsNullOrWhiteSpace(device.PortName) || !device.PortName.Contains(':'))
            {
                return null;
            }
            // Cuts at the first ':', so "hub2:3:1" yields "hub2".
            return device.PortName.Substring(0, device.PortName.IndexOf(':'));
        }
    }
}
