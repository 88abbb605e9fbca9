namespace DockingManager.LinkManager
{
    using System;

    using AutoMapper;

    using DockingManager.WlanApiWrapper;

    /// <summary>
    /// network entry configuration
    /// </summary>
    public class NetworkEntry
    {
        /// <summary>
        /// The name.
        /// </summary>
        public string Name;

        /// <summary>
        /// The is secured.
        /// </summary>
        public bool IsSecured;

        /// <summary>
        /// The passphrase.
        /// </summary>
        public string Passphrase;

        /// <summary>
        /// The signal level.
        /// </summary>
        public ulong SignalLevel;

        /// <summary>
        /// The link speed.
        /// </summary>
        public int LinkSpeed;

        /// <summary>
        /// The frequency.
        /// </summary>
        public int Frequency;

        /// <summary>
        /// The channel.
        /// </summary>
        public int Channel;

        /// <summary>
        /// The is connected.
        /// </summary>
        public bool IsConnected;

        /// <summary>
        /// The ies data.
        /// </summary>
        public byte[] IesData;

        /// <summary>
        /// The address.
        /// </summary>
        public string Address;

        /// <summary>
        /// The interface id.
        /// </summary>
        public Guid InterfaceId;

        /// <summary>
        /// The is 11 ad.
        /// </summary>
        public bool Is11ad;

        /// <summary>
        /// The is paired.
        /// </summary>
        public bool IsPaired;
        
        /// <summary>
        /// The adapter name.
        /// </summary>
        public string AdapterName;

        /// <summary>
        /// The dock params.
        /// </summary>
        public AthDockSvcParams DockParams;

        /// <summary>
        /// Gets the pairing methods.
        /// </summary>
        public PairingMethods PairingMethods
        {
            get
            {
                // The result depends only on IsSecured, so it is never UndefinedPairingMethods and
                // never contains PushButton.
                if (!this.IsSecured)
                {
                    // Open network: AutoPushButton (0x1) | NoAuthentication (0x80) gives 0x81.
                    return PairingMethods.AutoPushButton | PairingMethods.NoAuthentication;
                }

                // Secured network: PinEntry (0x8) | Passphrase (0x10) gives 0x18.
                return PairingMethods.PinEntry | PairingMethods.Passphrase;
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
            // Returns Name as is, so a null Name makes ToString return null.
            return this.Name;
        }
    }
}
