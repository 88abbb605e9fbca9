/*
 * Duplicate-address-detection states, numbered implicitly from Invalid = 0 to Preferred = 4.
 */
namespace DockingManager.WlanApiWrapper.PInvokes
{
    public enum IP_DAD_STATE : uint
    {
        IpDadStateInvalid = 0,
        IpDadStateTentative,
        IpDadStateDuplicate,
        IpDadStateDeprecated,
        IpDadStatePreferred
    }
}
