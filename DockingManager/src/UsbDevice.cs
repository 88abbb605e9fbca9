/*
 * A USB device seen on a dock or server: identity (Vid, Pid, class), port, status and docking
 * flags. ToString returns DeviceName, which can be null.
 */
using System;
using System.Net;

namespace DockingManager
{
    public class UsbDevice : IUsbDevice
    {
        public String DeviceName { get; set; }

        public String PortName;

        public IPAddress LocalIp;

        public UInt16 Status;

        public UInt16 Vid;

        public UInt16 Pid;

        public String Location;

        public UsbDeviceClass Class;

        /// <summary>
        /// The enum value, apart from the raw numeric Status field above.
        /// </summary>
        public UsbDeviceStatus UsbDeviceStatus;

        public bool IsBusy { get; set; }

        public bool IsDocked { get; set; }

        public String InstanceId;

        public String ServerName { get; set; }

        public UsbDevice()
        {}

        public override string ToString()
        {
            return DeviceName;
        }
    }
}
