namespace DockingManager.LinkManager
{
    using System;

    /// <summary>
    /// The pairing methods.
    /// </summary>
    [Flags]
    public enum PairingMethods
    {
        /// <summary>
        /// The undefined pairing methods.
        /// </summary>
        UndefinedPairingMethods = 0, 

        // ReSharper disable UnusedMember.Global

        /// <summary>
        /// The auto push button.
        /// </summary>
        AutoPushButton = 0x1, 

        /// <summary>
        /// The push button.
        /// </summary>
        PushButton = 0x4, 

        /// <summary>
        /// The pin entry.
        /// </summary>
        PinEntry = 0x8, 

        /// <summary>
        /// The passphrase.
        /// </summary>
        Passphrase = 0x10, 

        /// <summary>
        /// The no authentication.
        /// </summary>
        NoAuthentication = 0x80
    }
}
