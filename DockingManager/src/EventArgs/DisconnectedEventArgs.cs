/*
 * Carries disconnection event data: the interface id, its dock station and whether the
 * disconnection was local, all set by the internal constructor.
 */
using System;

namespace DockingManager.EventArgs{
    /// <summary>
    /// Cutomized eventArgs for the Disconnected event.
    /// </summary>
    public class DisconnectedEventArgs : System.EventArgs{
        public DockStation DockStation;
        public Guid InterfaceId;
        public bool IsLocal;

        internal DisconnectedEventArgs(Guid interfaceId, DockStation dock, bool isLocal){
            InterfaceId = interfaceId;
            DockStation = dock;
            IsLocal = isLocal;
        }

        /// <summary>
        /// Public parameterless constructor leaves every field at its default value.
        /// </summary>
        public DisconnectedEventArgs(){}
    }
}
