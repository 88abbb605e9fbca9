/*
 * Holds what a disconnect handler receives: the interface id, the remote BSS and the IsLocal flag.
 * The constructor sets all three.
 */
using System;

namespace DockingManager.WlanApiWrapper.EventArgs
{
    /// <summary>
    /// Arguments of the Disconnecting and Disconnected events.
    /// </summary>
    public class DisconnectedEventArgs : System.EventArgs
    {
        public Guid InterfaceId;
        public NetworkEntry RemoteBss;
        public bool IsLocal;

        public DisconnectedEventArgs(Guid interfaceId, NetworkEntry remoteBss, bool isLocal)
        {
            InterfaceId = interfaceId;
            RemoteBss = remoteBss;
            IsLocal = isLocal;
        }
    }
}
