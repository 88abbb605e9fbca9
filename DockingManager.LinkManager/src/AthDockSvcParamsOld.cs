namespace DockingManager.LinkManager
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The dock service parameters of the old (version 1) dock element.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AthDockSvcParamsOld
    {
        /// <summary>
        /// The dock name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DockName;

        /// <summary>
        /// The unique id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] UniqueId;

        /// <summary>
        /// The dock devices.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public DockDevicesInfo[] DockDevices;
    }
}
