/*
 * Hosted network states; numbering starts at zero, so Unavailable is the default.
 */
namespace DockingManager.WlanApiWrapper.PInvokes
{
    public enum WlanHostedNetworkState
    {
        Unavailable,
        Idle,
        Active
    }
}
