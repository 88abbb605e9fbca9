/*
 * Codes carried in SRUINFO.wMessage. The ushort base matches that field's U2 marshaling, so a
 * native value converts straight to a member.
 */
namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    internal enum DisconnectRequestMessage : ushort
    {
        SRU_NOTIFY = 0x8320, // WM_APP + 0x320
        SRU_REQUEST = 0x1,
        SRU_CANCEL = 0x2,
        SRU_ACCEPT = 0x3,
        SRU_REFUSE = 0x4,
        SRU_DISCONNECT = 0x5,
        SRU_BUSY = 0x6,
        SRU_REPLY = 0x7,
        SRU_NOTFOUND = 0x8,
        SRU_REPLYEX = 0x9,
        SRU_DISCONTIME = 0xB,
        SRU_CONFIRM = 0xFFFE,
        SRU_TIMEOUT = 0xFFFF
    }
}
