namespace DockingManager.LinkManager
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The ieee 80211 ie ath dock svc old.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ieee80211IeAthDockSvcOld
    {
        /// <summary>
        /// The ath dock svc_id.
        /// </summary>
        public byte athDockSvc_id;

        /// <summary>
        /// The ath dock svc_len.
        /// </summary>
        public byte athDockSvc_len;

        /// <summary>
        /// The ath dock svc_oui.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] athDockSvc_oui;

        /// <summary>
        /// The ath dock svc_type.
        /// </summary>
        public byte athDockSvc_type;

        /// <summary>
        /// The ath dock svc_subtype.
        /// </summary>
        public byte athDockSvc_subtype;

        /// <summary>
        /// The ath dock svc_version.
        /// </summary>
        public byte athDockSvc_version;

        /// <summary>
        /// The dock params.
        /// </summary>
        public AthDockSvcParamsOld DockParams;
    }
}
