namespace DockingManager.LinkManager
{
    /// <summary>
    /// The result of a connect request.
    /// </summary>
    public class ConnectResult
    {
        /// <summary>
        /// The result.
        /// </summary>
        public ConnectError Result;

        /// <summary>
        /// The connected network entry.
        /// </summary>
        public NetworkEntry NetworkEntry;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectResult"/> class.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="networkEntry">
        /// The connected network entry.
        /// </param>
        public ConnectResult(ConnectError result, NetworkEntry networkEntry = null)
        {
            // NetworkEntry stays null unless it is given; LinkManager passes it only with Success.
            this.Result = result;
            this.NetworkEntry = networkEntry;
        }
    }
}
