/*
 * Mirrors one native unicast address entry from GetAdaptersAddresses. Next points to the following
 * entry, and IntPtr.Zero ends the list.
 */
using System;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    public struct IP_ADAPTER_UNICAST_ADDRESS
    {
        public UInt64 Alignment;
        public IntPtr Next;
        public SOCKET_ADDRESS Address;
        public IP_PREFIX_ORIGIN PrefixOrigin;
        public IP_SUFFIX_ORIGIN SuffixOrigin;
        public IP_DAD_STATE DadState;
        public UInt32 ValidLifetime;
        public UInt32 PreferredLifetime;
        public UInt32 LeaseLifetime;
        public Byte OnLinkPrefixLength;
    }
}
