using System;
using System.Net;

namespace DockingManager.UsbOverIpManager
{
    /// <summary>
    /// The adapter connected to a dock and the dock's IP address on it.
    /// </summary>
    public class AdapterInfo
    {
        public Guid AdapterId { get; private set; }

        public IPAddress Address { get; private set; }

        public IPAddress DockIp { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The only settable member; all other values are fixed at construction.
        /// </summary>
        public bool NoPing { get; set; }

        /// <summary>
        /// No argument is checked, so null addresses or description are stored as given.
        /// </summary>
        public AdapterInfo(Guid adapterId, IPAddress address, IPAddress dockIp, string description)
        {
            AdapterId = adapterId;
            Address = address;
            DockIp = dockIp;
            Description = description;
        }
    }
}
