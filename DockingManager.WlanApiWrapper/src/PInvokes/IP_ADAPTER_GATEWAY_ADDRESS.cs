/*
 * Mirrors one native gateway list node: Next links the following node.
 */
using System;

namespace DockingManager.WlanApiWrapper.PInvokes
{
    public struct IP_ADAPTER_GATEWAY_ADDRESS
    {
        public UInt64 Alignment;
        public IntPtr Next;
        public SOCKET_ADDRESS Address;
    }
}
