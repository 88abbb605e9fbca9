using System;
using System.Threading.Tasks;

namespace DockingManager.UsbOverIpManager
{
    /// <summary>
    /// Docking and undocking are asynchronous while listing is synchronous. Every call is scoped by
    /// an interface id, and docking or undocking also names the specific device.
    /// </summary>
    public interface IUsbOverIpManager
    {
        /// <summary>
        /// usbOverIpManager start state
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Connects devices and launch device monitoring
        /// </summary>
        /// <param name="interfaceId">device interface id</param>
        /// <param name="device">specific device to connect</param>
        /// <returns>Dock result</returns>
        Task<DockResult> DockDeviceAsync(Guid interfaceId, UsbDevice device);

        /// <summary>
        /// Disconnects usb dock device from PC and shut down device poll process
        /// </summary>
        /// <param name="interfaceId">device interface id</param>
        /// <param name="device">specific device to disconnect</param>
        /// <returns>Status of device undock operation</returns>
        Task<bool> UnDockDeviceAsync(Guid interfaceId, UsbDevice device);
        
        /// <summary>
        /// Get all USB over IP dock devices discovered
        /// </summary>
        /// <param name="interfaceId">device interface id</param>
        /// <returns>Array of all usb over IP devices</returns>
        UsbDevice[] GetDevices(Guid interfaceId);

    }
}
