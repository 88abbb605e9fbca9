namespace DockingManager.LinkManager
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A dock station: the network entries heard with the same dock id.
    /// </summary>
    public class DockStation
    {
        /// <summary>
        /// The network entries.
        /// </summary>
        public List<NetworkEntry> NetworkEntries = new List<NetworkEntry>();

        /// <summary>
        /// Gets the dock name, the first one given by a network entry.
        /// </summary>
        public string Name
        {
            get
            {
                // Entries whose name is null, empty or whitespace are skipped. With no named entry
                // the result is an empty string, never null.
                return this.NetworkEntries.Where(entry => !string.IsNullOrWhiteSpace(entry.DockParams.DockName))
                           .Select(entry => entry.DockParams.DockName)
                           .FirstOrDefault() ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the dock id.
        /// </summary>
        public string DockId
        {
            get
            {
                // With no entries the id is empty, so the station can never be matched by id.
                var entry = this.ChosenNetworkEntry;
                return entry == null ? string.Empty : entry.DockParams.DockId ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the network entry to use: the first 11ad one, else the first one.
        /// </summary>
        public NetworkEntry ChosenNetworkEntry
        {
            get
            {
                // An 11ad entry wins wherever it sits in the list. The result is null only for an
                // empty list, and LinkManager dereferences it assuming at least one entry.
                return this.NetworkEntries.FirstOrDefault(e => e.Is11ad) ?? this.NetworkEntries.FirstOrDefault();
            }
        }

        /// <summary>
        /// The to string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
