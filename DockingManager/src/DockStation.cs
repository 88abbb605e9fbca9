/*
 * A discovered dock, built from the network entries that advertise it. Name, DockId and
 * ChosenNetworkEntry are computed on each read, unless an internal setter has stored an override.
 * IsDocked and IsBusy are read from the Devices array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DockingManager
{
    public class DockStation
    {
        /// <summary>
        /// Age starts at MaxAge (3) for every new instance.
        /// </summary>
        private const int MaxAge = 3;
        public int Age = MaxAge;

        /// <summary>
        /// A name stored through the setter always wins, even if it is empty. Otherwise the first
        /// entry with a non-blank DockName supplies it. With no entries, or none named, the result
        /// is String.Empty and never null.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsNameFromCache)
                {
                    return _cachedName;
                }
                if (NetworkEntries != null && NetworkEntries.Count > 0)
                {
                    var res = NetworkEntries.Where(entry => !string.IsNullOrWhiteSpace(entry.DockParams.DockName))
                                            .Select(entry => entry.DockParams.DockName)
                                            .FirstOrDefault();
                                            
                    return (res == null) ? String.Empty : res;

                }
                return String.Empty;
            }
            internal set
            {
                IsNameFromCache = true;
                _cachedName = value;
            }
        }

        /// <summary>
        /// Read from whatever ChosenNetworkEntry currently returns, so it can change when the
        /// entries list changes. It is empty when no entry can be chosen.
        /// </summary>
        public string DockId
        {
            get
            {
                if (ChosenNetworkEntry != null)
                {
                    return ChosenNetworkEntry.DockParams.DockId ?? String.Empty;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// An entry set explicitly takes priority. Otherwise the first entry with Is11ad set is
        /// preferred, falling back to entry 0. The fallback runs only when entry 0 is non-null;
        /// otherwise the result is null. NetworkEntries must not be null here.
        /// </summary>
        public NetworkEntry ChosenNetworkEntry
        {
            get
            {
                if (_chosenNetworkEntry != null)
                {
                    return _chosenNetworkEntry;
                }
                if (NetworkEntries.Count > 0 && NetworkEntries[0] != null)
                {
                    return NetworkEntries.FirstOrDefault(e => e.Is11ad) ?? NetworkEntries[0];
                }
                return null;
            }
            internal set {_chosenNetworkEntry = value;}
        }

        /// <summary>
        /// False when Devices is null or empty; otherwise true if any device has IsDocked set.
        /// </summary>
        public bool IsDocked 
        {
            get
            {
                return (Devices != null && Devices.Length > 0) ? Devices.Any(d => d.IsDocked) : false;
            } 
        }

        public UsbDevice[] Devices { get; set; }

        /// <summary>
        /// Same rule as IsDocked, applied to each device's IsBusy flag.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return (Devices != null && Devices.Length > 0) ? Devices.Any(d => d.IsBusy) : false; 
            }
        }

        private string _cachedName;
        private NetworkEntry _chosenNetworkEntry;

        public bool IsNameFromCache { get; private set; }
        public List<NetworkEntry> NetworkEntries = new List<NetworkEntry>();

        /// <summary>
        /// Only reachable through the public constructor, which chains here before storing the
        /// list.
        /// </summary>
        private DockStation()
        {
            IsNameFromCache = false;
        }

        public DockStation(List<NetworkEntry> networkEntries)
            : this()
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show up in Name and ChosenNetworkEntry.
            NetworkEntries = networkEntries;
        }
        
        public override string ToString()
        {
            return Name;
        }
    }
}
