namespace DockingManager.WlanApiWrapper.EventArgs
{
    /// <summary>
    /// Arguments of the Connected event: the BSS the interface is connected to.
    /// </summary>
    public class ConnectedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The wrapper raises Connected only when this entry was found, so it is never null there.
        /// </summary>
        public NetworkEntry RemoteBss;

        public ConnectedEventArgs(NetworkEntry remoteBss)
        {
            RemoteBss = remoteBss;
        }
    }
}
