/*
 * Lengths for the fixed-size marshaled strings and MAC arrays in the Silex structs, plus the
 * Windows WM_APP message base.
 */
namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    static class SilexConstants
    {
        public const int SXUPTP_MACHINE = 16;
	    public const int SXUPTP_PORT = 32;
	    public const int SXUPTP_DEVICE = 64;
	    public const int SXUPTP_LOCATION = 16;
	    public const int SXUPTP_HOSTNAME = 16;
	    public const ushort WM_APP = 0x8000;

	    public const int MacLen = 6;
    }
}
