/*
 * Where an address prefix came from, numbered implicitly from Other = 0 to RouterAdvertisement =
 * 4.
 */
namespace DockingManager.WlanApiWrapper.PInvokes
{
    public enum IP_PREFIX_ORIGIN : uint
    {
        IpPrefixOriginOther = 0,
        IpPrefixOriginManual,
        IpPrefixOriginWellKnown,
        IpPrefixOriginDhcp,
        IpPrefixOriginRouterAdvertisement,
    }
}
