namespace DockingManager.LinkManager.EventArgs
{
    using System;

    /// <summary>
    /// Arguments of the RoamingStart event.
    /// </summary>
    public class RoamingStartEventArgs : System.EventArgs
    {
        /// <summary>
        /// Filled by AutoMapper from the wrapper's RoamingStartEventArgs, matching members by name.
        /// </summary>
        public Guid InterfaceId;
    }
}
