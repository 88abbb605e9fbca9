namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.UsbRedirector
{
    /// <summary>
    /// Outcome of running a USB redirector CLI command. Every value except Success is a failure
    /// reason.
    /// </summary>
    public enum CommandResult
    {
        /// <summary>
        /// Command performed successfully
        /// </summary>
        Success,
        /// <summary>
        /// Execution of command has timed out
        /// </summary>
        TimedOut,
        /// <summary>
        /// USB redirector CLI is already running
        /// </summary>
        AlreadyStarted,
        /// <summary>
        /// Path to CLI is invalid - usbrdsh.exe not found
        /// </summary>
        InvalidPathToCLi
    }
}
