/*
 * Result of BeginPairing: the status, plus the id and whether input is needed.
 */
namespace DockingManager
{
    public class PairingResult
    {
        public PairingError Result;
        public ulong PairingId;
        public bool InputNeeded;

        public PairingResult(PairingError result)
        {
            Result = result;
        }

        /// <summary>
        /// Chains to the one-argument constructor, so Result is set before PairingId and
        /// InputNeeded.
        /// </summary>
        public PairingResult(PairingError result, ulong pairingId, bool inputNeeded)
            : this(result)
        {
            PairingId = pairingId;
            InputNeeded = inputNeeded;
        }
    }
}
