namespace DockingManager.UsbOverIpManager
{
    /// <summary>
    /// ConnectDevicesInterval spaces the polling passes, which only run while
    /// EnabledAutoConnectDevices is true.
    /// </summary>
    public interface IUsbOverIpManagerParameters
    {
        /// <summary>
        /// Enabled/disables polling and reconnecting device procedure
        /// </summary>
        bool EnabledAutoConnectDevices { get; set; }

        /// <summary>
        /// Defines how long will monitoring wait between device status discovery
        /// </summary>
        int ConnectDevicesInterval { get; set; }


    }
}
