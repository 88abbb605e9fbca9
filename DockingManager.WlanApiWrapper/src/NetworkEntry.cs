/*
 * Plain data record for one scanned BSS. Nothing here fills or checks its fields. ToString returns
 * Name, so an entry without a name shows as null.
 */
using System;

namespace DockingManager.WlanApiWrapper
{
    /// <summary>
    /// A BSS found by a WLAN scan.
    /// </summary>
    public class NetworkEntry
    {
        public string Name;
        public bool IsSecured;
        public string Passphrase;
        public ulong SignalLevel;
        public int LinkSpeed;
        public int Frequency;
        public int Channel;
        public bool IsConnected;
        public byte[] IesData;
        public string Address;
        public Guid InterfaceId;
        public bool Is11ad;
        public bool IsPaired;
        public string AdapterName;

        public override string ToString()
        {
            return Name;
        }
    }
}
