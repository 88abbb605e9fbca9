namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{

    /// <summary>
    /// The status call supplies the raw code that GetDeviceStatus casts to this enum.
    /// GetDeviceStatus returns CommunicationFault when that call itself fails.
    /// </summary>
    public enum UsbDeviceStatus : uint
    {

        /// <summary>
        /// Device can be connected
        /// </summary>
        Connectable = 1,
        /// <summary>
        /// Device is connected
        /// </summary>
        Connected = 2,
        /// <summary>
        /// Device is in use
        /// </summary>
        InUse = 3,
        /// <summary>
        /// Device is not detected by Silex
        /// </summary>
        NotDetected = 4,

        /// <summary>
        /// Communication failure with Silex dock
        /// </summary>
        CommunicationFault = uint.MaxValue,
    }
}
