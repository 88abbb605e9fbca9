namespace DockingManager.LinkManager
{
    /// <summary>
    /// The pairing error.
    /// </summary>
    public enum PairingError
    {
        /// <summary>
        /// Command success
        /// </summary>
        Success = 0, 

        /// <summary>
        /// Pairing was started
        /// </summary>
        PairingStarted, 

        /// <summary>
        /// Dock is not around or failed scan
        /// </summary>
        DockNotFound, 

        /// <summary>
        /// Dock is around but does not have network entries configured or it is not configured for locking
        /// </summary>
        NoNetworkEntriesAvailable, 

        /// <summary>
        /// Pairing method was incorrect 
        /// </summary>
        InvalidPairingMethod, 

        /// <summary>
        /// Pairing id is incorrect 
        /// </summary>
        InvalidPairingId, 

        /// <summary>
        /// Pairing wasnt initiated properly
        /// </summary>
        NoPairingIsNeeded, 

        /// <summary>
        /// Couldn't connect or create profile
        /// </summary>
        CannotCreateProfile, 
    }
}
