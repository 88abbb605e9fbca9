/*
 * Describes one network a dock advertises: radio details, pairing state and the dock's own
 * AthDockSvcParams. PairingMethods is a flags enum, so values can be combined. NetworkEntry
 * derives the methods it allows from IsSecured alone, not from any field received from the dock.
 */
using System;

namespace DockingManager
{
    /// <summary>
    /// Bit values, so a set of methods is their bitwise OR and UndefinedPairingMethods (0) means
    /// none.
    /// </summary>
    [Flags]
    public enum PairingMethods
    {
        UndefinedPairingMethods = 0,
        AutoPushButton = 0x00000001,
        PushButton = 0x00000004,
        PinEntry = 0x00000008,
        Passphrase = 0x00000010,
        NoAuthentication = 0x00000080,
    }

    public class NetworkEntry
    {
        public String Name;
        public bool IsSecured;
        public String Passphrase;
        public UInt64 SignalLevel;
        public Int32 Frequency;
        public Int32 Channel;
        public Int32 LinkSpeed;
        public bool IsConnected;
        public Byte[] IesData;
        public String  Address;
        public Guid InterfaceId;
        public bool Is11ad;
        public bool IsPaired;
        public String AdapterName;

        public AthDockSvcParams DockParams;

        public PairingMethods PairingMethods
        {
            get
            {
                // An unsecured entry yields AutoPushButton | NoAuthentication (0x01 | 0x80 =
                // 0x81). A secured one yields PinEntry | Passphrase (0x08 | 0x10 = 0x18).
                return (IsSecured == false) ? PairingMethods.AutoPushButton | PairingMethods.NoAuthentication : PairingMethods.PinEntry | PairingMethods.Passphrase;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
