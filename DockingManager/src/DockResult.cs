/*
 * Bundles the outcome of a dock operation: an error code and, where set, the dock, interface id
 * and connected devices.
 */
using System;

namespace DockingManager
{
    public class DockResult
    {
        public DockError Result;
        public DockStation Dock;
        public Guid InterfaceId;
        public UsbDevice[] ConnectedDevices;

        public DockResult(DockError result)
        {
            Result = result;
        }

        /// <summary>
        /// Leaves Result at its default value, DockError.Success (zero).
        /// </summary>
        public DockResult()
        { }
    }
}
