/*
 * Defines three proximity levels, numbered upward from Far (0) through Near (1) to Close (2).
 */
namespace DockingManager.ProfileManager
{
    public enum ProximityRange
    {
        Far = 0,
        Near = 1,
        Close = 2
    }
}
