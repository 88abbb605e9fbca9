/*
 * Device status codes: 1 to 4 in order, and CommunicationFault at UInt32.MaxValue. Zero has no
 * name.
 */
using System;

namespace DockingManager
{
    public enum UsbDeviceStatus : uint
    {
        Connectable = 1,
        Connected,
        InUse,
        NotDetected,
        CommunicationFault = UInt32.MaxValue
    }
}
