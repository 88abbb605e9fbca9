namespace DockingManager.LinkManager
{
    /// <summary>
    /// The connect error.
    /// </summary>
    public enum ConnectError
    {
        /// <summary>
        /// Command success
        /// </summary>
        Success = 0, 

        /// <summary>
        /// Dock is not around or failed scan
        /// </summary>
        DockNotFound, 

        /// <summary>
        /// Dock is around but does not have network entries configured or it is not configured for locking
        /// </summary>
        NoNetworkEntriesAvailable, 

        /// <summary>
        /// pairing is needed in order to connect to the dock
        /// </summary>
        PairingIsNeeded, 

        /// <summary>
        /// Pairing exists but the dock has another wifi profile pairing or it was deleted on the dock
        /// </summary>
        InvalidPairing, 

        /// <summary>
        /// General failure in dock args or it is disabled / enabled 60 GHZ or there is NIC error or connect failed
        /// </summary>
        GeneralFailure, 

        /// <summary>
        /// The operation was canceled
        /// </summary>
        Canceled = 999, 
    }
}
