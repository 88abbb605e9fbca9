/*
 * Describes one USB device on a dock's USB server and converts to and from the native SXUSBDEVICE.
 * The internal constructor copies the native fields and turns IpPc into an IPAddress. The explicit
 * cast goes back the other way. UsbDeviceStatus, IsBusy, IsDocked, InstanceId and ServerName are
 * carried by neither conversion.
 */
using System;
using System.Net;
using DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex;

namespace DockingManager.UsbOverIpManager
{
    public class UsbDevice
    {
        public String DeviceName { get; set; }

        public String PortName;

        public IPAddress LocalIp;

        public UInt16 Status;

        public UInt16 Vid;

        public UInt16 Pid;

        public String Location;

        public UsbDeviceClass Class;

        public UsbDeviceStatus UsbDeviceStatus;

        public bool IsBusy { get; set; }

        public bool IsDocked { get; set; }

        public String InstanceId;

        public String ServerName { get; set; }

        public UsbDevice()
        {}

        internal UsbDevice(SXUSBDEVICE device)
        {
            DeviceName = device.DeviceName;
            PortName = device.PortName;
            LocalIp = new IPAddress(device.IpPc);
            Status = device.Status;
            Vid = device.Vid;
            Pid = device.Pid;
            Location = device.Location;
            Class = (UsbDeviceClass)device.Class;
        }

        public static explicit operator SXUSBDEVICE(UsbDevice device)
        {
            // A null LocalIp is sent as IpPc 0.
            return new SXUSBDEVICE
            {
                PortName = device.PortName,
                DeviceName = device.DeviceName,
                IpPc = device.LocalIp == null ? 0 : BitConverter.ToUInt32(device.LocalIp.GetAddressBytes(), 0),
                Status = device.Status,
                Vid = device.Vid,
                Pid = device.Pid,
                Location = device.Location,
                Class = (ushort)device.Class
            };
        }

        public override string ToString()
        {
            return DeviceName;
        }
    }
}
