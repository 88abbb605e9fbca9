using System;

namespace DockingManager.WlanApiWrapper.EventArgs
{
    /// <summary>
    /// Arguments of the RoamingStart event.
    /// </summary>
    public class RoamingStartEventArgs : System.EventArgs
    {
        /// <summary>
        /// Raised on the native notification thread, not the caller's.
        /// </summary>
        public Guid InterfaceId;

        public RoamingStartEventArgs(Guid interfaceId)
        {
            InterfaceId = interfaceId;
        }
    }
}
