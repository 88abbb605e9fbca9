/*
 * Result codes for dock operations, returned in DockResult.Result. Success is zero, and
 * AlreadyDocking and Canceled sit apart at 998 and 999.
 */
namespace DockingManager
{
    public enum DockError
    {
        Success = 0,
        DockNotFound = 1,
        NoNetworkEntriesAvailable = 2,
        PairingIsNeeded = 3,
        InvalidPairing = 4,
        ConnectionFailure = 5,
        DockingError = 6,
        NoPing = 7,
        NoUsbServerFound = 8,
        SomeDevicesFailedToDock = 9,
        DockNotConnected = 10,
        AlreadyDocking = 998,
        Canceled = 999
    }
}
