namespace DockingManager.LinkManager
{
    /// <summary>
    /// The result of a pairing request.
    /// </summary>
    public class PairingResult
    {
        /// <summary>
        /// The result.
        /// </summary>
        public PairingError Result;

        /// <summary>
        /// The pairing id to hand to EndPairing.
        /// </summary>
        public ulong PairingId;

        /// <summary>
        /// True when a passphrase or PIN is needed.
        /// </summary>
        public bool InputNeeded;

        /// <summary>
        /// Initializes a new instance of the <see cref="PairingResult"/> class.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="pairingId">
        /// The pairing id.
        /// </param>
        /// <param name="inputNeeded">
        /// True when a passphrase or PIN is needed.
        /// </param>
        public PairingResult(PairingError result, ulong pairingId = 0, bool inputNeeded = false)
        {
            // With the defaults, PairingId is 0 and InputNeeded is false, so a result that carries
            // no pairing can be built from the error value alone.
            this.Result = result;
            this.PairingId = pairingId;
            this.InputNeeded = inputNeeded;
        }
    }
}
