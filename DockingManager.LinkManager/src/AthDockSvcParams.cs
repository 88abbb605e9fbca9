namespace DockingManager.LinkManager
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The dock service parameters of the new (version above 1) dock element.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AthDockSvcParams
    {
        /// <summary>
        /// The SX version.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string SxVersion;

        /// <summary>
        /// The dock name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DockName;

        /// <summary>
        /// The USB/IP daemon TCP port.
        /// </summary>
        public ushort UsbIpdTcpPort;

        /// <summary>
        /// The DSM TCP port.
        /// </summary>
        public ushort DsmTcpPort;

        /// <summary>
        /// The unique id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] UniqueId;

        /// <summary>
        /// The dock devices.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public DockDevicesInfo[] DockDevices;

        /// <summary>
        /// Gets the dock id, the unique id as colon separated hex bytes.
        /// </summary>
        public string DockId
        {
            get
            {
                // A null or empty id gives an empty string, and an entry with an empty id never
                // joins another entry's dock station.
                if (this.UniqueId == null || this.UniqueId.Length == 0)
                {
                    return string.Empty;
                }

                var dockStr = new StringBuilder();
                foreach (var b in this.UniqueId)
                {
                    // Each byte becomes two upper-case hex digits and a colon. For example, 00 1A
                    // FF gives "00:1A:FF:", and six bytes give 17 characters once the last colon
                    // is trimmed.
                    dockStr.AppendFormat("{0:X2}:", b);
                }

                // The loop ran at least once, so there is always a trailing colon to drop.
                dockStr.Remove(dockStr.Length - 1, 1);
                return dockStr.ToString();
            }
        }
    }
}
