namespace DockingManager.LinkManager
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The ieee 80211 ie ath dock svc.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ieee80211IeAthDockSvc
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
        public AthDockSvcParams DockParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ieee80211IeAthDockSvc"/> struct from the old element.
        /// </summary>
        /// <param name="old">
        /// The old element.
        /// </param>
        public Ieee80211IeAthDockSvc(Ieee80211IeAthDockSvcOld old)
        {
            // The header is copied unchanged, so athDockSvc_version still holds the old version (1
            // or less) after conversion.
            this.athDockSvc_id = old.athDockSvc_id;
            this.athDockSvc_len = old.athDockSvc_len;
            this.athDockSvc_oui = old.athDockSvc_oui;
            this.athDockSvc_type = old.athDockSvc_type;
            this.athDockSvc_subtype = old.athDockSvc_subtype;
            this.athDockSvc_version = old.athDockSvc_version;
            // The old element has no SX version or TCP ports, so SxVersion is empty and both ports
            // stay 0. DockDevices keeps the old array of 4 entries, not the 8 the new layout
            // declares.
            this.DockParams = new AthDockSvcParams
            {
                SxVersion = string.Empty,
                DockName = old.DockParams.DockName,
                UniqueId = old.DockParams.UniqueId,
                DockDevices = old.DockParams.DockDevices
            };
        }
    }
}
