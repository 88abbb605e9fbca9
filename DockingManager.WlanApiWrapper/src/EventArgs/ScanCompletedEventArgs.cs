using System;

namespace DockingManager.WlanApiWrapper.EventArgs
{
    /// <summary>
    /// Arguments of the ScanCompleted event.
    /// </summary>
    public class ScanCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Identifies the WLAN interface whose scan finished.
        /// </summary>
        public Guid InterfaceId;
    }
}
