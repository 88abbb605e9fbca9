/*
 * Plain data record for one host network adapter. Nothing here fills or checks its fields.
 */
namespace DockingManager.LinkManager
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;

    /// <summary>
    /// The details of a network adapter attached to the host system.
    /// </summary>
    public class NetworkAdapterInfo
    {
        public Guid Id;

        public uint Index;

        public string Description;

        public string FriendlyName;

        public ulong ReceiveLinkSpeed;

        public ulong TransmitLinkSpeed;

        public uint Metric;

        public IPAddress Address;

        public IPAddress Gateway;

        public bool Is11Ad;

        public NetworkInterfaceType NetworkInterfaceType;

        /// <summary>
        /// Returns Description as it is, so an adapter whose Description is unset shows as null
        /// text in lists.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }
    }
}
