namespace DockingManager.UsbOverIpManager.UsbOverIpProviders
{
    internal static class UsbOverIpProviderFactory
    {
        /// <summary>
        /// Gives the Silex provider, the one the manager's calls work with.
        /// </summary>
        internal static IUsbOverIpProvider GetUsbOverIpProvider(Tracer tracer)
        {
            // Each call builds a new provider, but all Silex providers share one static lock.
            return new Silex.UsbOverIpProvider(tracer);
        }
    }
}
