/*
 * Pairs a header holding a data block's offset and size in bytes with the data bytes themselves.
 */
namespace DockingManager.WlanApiWrapper.PInvokes
{
    internal struct RawData
    {
        internal RawDataHeader Header;
        internal byte[] Data;
    }

    internal struct RawDataHeader
    {
        internal int dwDataOffset;
        internal int dwDataSize;
    }
}
