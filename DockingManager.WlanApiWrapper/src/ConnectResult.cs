/*
 * Lists the outcomes a connection attempt can report.
 */
namespace DockingManager.WlanApiWrapper
{
    public enum ConnectResult
    {
        Success,
        Failure,
        Cancelled,
        InvalidConnectionKey,
        FailureWithNoAuthenticatingState
    }
}
