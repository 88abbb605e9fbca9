/*
 * Declares a parameterless callback type that returns a list of DockStation objects.
 */
using System.Collections.Generic;

namespace DockingManager.ProfileManager
{
    public delegate List<DockStation> GetDockStations();
}
