/*
 * Holds what a disconnect handler receives: the interface id, the dock station and the IsLocal
 * flag. The constructor sets all three fields once.
 */
namespace DockingManager.LinkManager.EventArgs
{
    using System;

    /// <summary>
    /// Arguments of the Disconnecting and Disconnected events.
    /// </summary>
    public class DisconnectedEventArgs : System.EventArgs
    {
        public Guid InterfaceId;

        public DockStation DockStation;

        public bool IsLocal;

        public DisconnectedEventArgs(Guid interfaceId, DockStation dockStation, bool isLocal)
        {
            this.InterfaceId = interfaceId;
            this.DockStation = dockStation;
            this.IsLocal = isLocal;
        }
    }
}
