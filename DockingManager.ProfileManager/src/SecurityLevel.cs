/*
 * Two-state switch: Disable is zero and the enum default; Enable is one.
 */
namespace DockingManager.ProfileManager
{
    public enum SecurityLevel
    {
        Disable = 0,
        Enable = 1
    }
}
