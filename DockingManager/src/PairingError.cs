/*
 * Outcome codes for starting and ending pairing; Success is zero.
 */
namespace DockingManager
{
    public enum PairingError
    {
        Success,
        PairingStarted,
        DockNotFound,
        NoNetworkEntriesAvailable,
        InvalidPairingMethod,
        InvalidPairingId,
        NoPairingIsNeeded,
        CannotCreateProfile
    }
}
