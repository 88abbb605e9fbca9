/*
 * Profile-side dock record. The constructor starts DockId and Name as empty strings, while
 * Passphrase stays null and IsSecured false.
 */
namespace DockingManager.ProfileManager
{
    public class DockStation
    {
        public string DockId { get; set; }
        public string Name { get; set; }
        public string Passphrase { get; set; }
        public bool IsSecured { get; set; }
        public ProximityRange ProximityRange { get; set; }

        public DockStation()
        {
            DockId = string.Empty;
            Name = string.Empty;
        }
    }
}
