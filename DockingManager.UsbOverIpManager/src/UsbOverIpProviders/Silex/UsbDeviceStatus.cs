namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{

    public enum UsbDeviceStatus : uint
    {

        /// <summary>
        /// Device can be connected
        /// </summary>
        Connectable = (uint)1,
        /// <summary>
        /// Device is connected
        /// </summary>
        Connected = (uint)2,
        /// <summary>
        /// Device is in use
        /// </summary>
        InUse = (uint)3,
        /// <summary>
        /// Device is not detected by Silex
        /// </summary>
        NotDetected = (uint)4,

        /// <summary>
        /// Communication failure with Silex dock
        /// </summary>
        CommunicationFault = uint.MaxValue,
    }
}
