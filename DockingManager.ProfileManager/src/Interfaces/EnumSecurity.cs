/*
 * Security enum with a single member, None, equal to zero.
 */
namespace DockingManager.Interfaces
{
    public enum EnumSecurity
    {
        None = 0
    }
}
