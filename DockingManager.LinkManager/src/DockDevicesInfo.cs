namespace DockingManager.LinkManager
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The dock devices info.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DockDevicesInfo
    {
        /// <summary>
        /// The vid.
        /// </summary>
        public ushort Vid;

        /// <summary>
        /// The pid.
        /// </summary>
        public ushort Pid;

        /// <summary>
        /// The cid.
        /// </summary>
        public byte Cid;

        /// <summary>
        /// The in use by whom.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] InUseByWhom;
    }
}
