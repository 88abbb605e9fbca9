/*
 * IANA interface type numbers; only four of the values are named here.
 */
namespace DockingManager.WlanApiWrapper.PInvokes
{
    public enum IF_TYPE : uint
    {
        IF_TYPE_OTHER = 1,
        IF_TYPE_ETHERNET_CSMACD = 6,
        IF_TYPE_SOFTWARE_LOOPBACK = 24,
        IF_TYPE_IEEE80211 = 71
    }
}
