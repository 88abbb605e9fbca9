/*
 * Connects and disconnects USB devices to a dock over IP by handing each request to a provider
 * that a factory supplies once, in the constructor. A dock is addressed either by an adapter's
 * dock IP or by a server object. Public async methods wrap private synchronous workers in started
 * tasks, and every worker takes the same lock, so connects and disconnects reach the provider one
 * at a time. Docking and undocking each keep their latest task in a separate field, so a second
 * request of the same kind fails while one is pending. Query methods call the provider directly
 * without the lock and return null when the provider or input is missing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;
using DockingManager.UsbOverIpManager.UsbOverIpProviders;

namespace DockingManager.UsbOverIpManager
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.*", "*", Justification = "temp")]
    public class UsbOverIpManager : IDisposable
    {
        /// <summary>
        /// Shared by all four dock and undock workers, so a connect and a disconnect started from
        /// different tasks still run one after the other.
        /// </summary>
        private readonly object _dockLocker = new object();
        private readonly Tracer _managerTracer;
        /// <summary>
        /// Stays null if the factory returns none; every method then reports failure or null
        /// instead of throwing.
        /// </summary>
        private IUsbOverIpProvider _usbOverIpProvider;
        /// <summary>
        /// Holds the most recent docking task and is shared by both DockDeviceAsync overloads, so a
        /// pending dock by server also blocks a dock by adapter.
        /// </summary>
        private Task<bool> _dockingTask;
        private Task<bool> _unDockingTask;

        public UsbOverIpManager()
        {
            this._managerTracer = new Tracer("UsbOverIpManager");
            try
            {
                this._usbOverIpProvider = UsbOverIpProviderFactory.GetUsbOverIpProvider(this._managerTracer);
                if (this._usbOverIpProvider != null)
                {
                    // The namespace of the provider's type shows which implementation the factory
                    // chose.
                    this._managerTracer.WriteDebugLog(String.Format("UsbOverIpManager is using {0}",
                        this._usbOverIpProvider.GetType().Namespace));
                }
            }
            catch (Exception e)
            {
                // A factory exception is logged with its full text and rethrown, so construction
                // fails; a null result from the factory is accepted without error.
                this._managerTracer.WriteErrorLog(String.Format("Cstor: {0}", e));
                throw;
            }
        }

        private int DockPort
        {
            get { return 32032; }
        }

        public bool IsStarted
        {
            get { return true; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this._managerTracer.WriteDebugLog("Dispose()");
        }

        #endregion

        private bool DockDevice(AdapterInfo info, UsbDevice device)
        {
            lock (this._dockLocker)
            {
                // Without adapter info there is no dock IP to connect to, so docking fails before
                // the provider is consulted.
                if (info == null)
                {
                    this._managerTracer.WriteWarningLog(
                        "UsbOverIpManager.Dock() - cannot get Dock IP - returning false");
                    return (false);
                }

                if (this._usbOverIpProvider != null)
                {
                    return (this._usbOverIpProvider.ConnectDevice(info.DockIp, device));
                }

                this._managerTracer.WriteWarningLog(
                    "UsbOverIpManager.Dock() - USB Over IP wrapper is (null) - returning false");
                return (false);
            }
        }

        private bool DockDevice(UsbServer server, UsbDevice device)
        {
            lock (this._dockLocker)
            {
                if (server == null)
                {
                    this._managerTracer.WriteWarningLog("UsbOverIpManager.Dock() - No Usb Server info provided");
                    return (false);
                }

                if (this._usbOverIpProvider != null)
                {
                    return (this._usbOverIpProvider.ConnectDevice(server, device));
                }

                this._managerTracer.WriteWarningLog(
                    "UsbOverIpManager.Dock() - USB Over IP wrapper is (null) - returning false");
                return (false);
            }
        }

        public async Task<DockResult> DockDeviceAsync(AdapterInfo info, UsbDevice device)
        {
            // A dock that is still running makes this call return a failed result at once instead
            // of queuing. For example, with two quick calls the second sees the first task
            // incomplete and reports false.
            if (this._dockingTask != null && !this._dockingTask.IsCompleted)
            {
                return new DockResult(false, null);
            }

            // The task is stored in the field before Start schedules it, so a call arriving while
            // it runs finds it in the busy check above.
            this._dockingTask = new Task<bool>(() => this.DockDevice(info, device));
            this._dockingTask.Start();

            bool isSuccessful = await this._dockingTask;

            // The second DockResult argument is always null in both overloads.
            return new DockResult(isSuccessful, null);
        }

        public async Task<DockResult> DockDeviceAsync(UsbServer server, UsbDevice device)
        {
            if (this._dockingTask != null && !this._dockingTask.IsCompleted)
            {
                return new DockResult(false, null);
            }

            this._dockingTask = new Task<bool>(() => this.DockDevice(server, device));
            this._dockingTask.Start();

            bool isSuccessful = await this._dockingTask;

            return new DockResult(isSuccessful, null);
        }

        public async Task<bool> UnDockDeviceAsync(AdapterInfo info, UsbDevice device)
        {
            // Undocking keeps its own task field, so an undock can start while a dock is pending,
            // and the shared lock then makes it wait.
            if (this._unDockingTask != null && !this._unDockingTask.IsCompleted)
            {
                return (false);
            }

            this._unDockingTask = new Task<bool>(() => this.UnDockDevice(info, device));
            this._unDockingTask.Start();

            return (await this._unDockingTask);
        }

        public async Task<bool> UnDockDeviceAsync(UsbServer server, UsbDevice device)
        {
            if (this._unDockingTask != null && !this._unDockingTask.IsCompleted)
            {
                return (false);
            }

            this._unDockingTask = new Task<bool>(() => this.UnDockDevice(server, device));
            this._unDockingTask.Start();

            return (await this._unDockingTask);
        }

        private bool UnDockDevice(AdapterInfo info, UsbDevice device)
        {
            lock (this._dockLocker)
            {
                // Null adapter info is read as not docked, so undocking counts as already done and
                // returns true, unlike docking, which returns false.
                if (info == null)
                {
                    this._managerTracer.WriteWarningLog(
                        "UsbOverIpManager.UnDock() is called while we are not docked. Returning true immediately");
                    return (true);
                }

                if (this._usbOverIpProvider != null)
                {
                    return (this._usbOverIpProvider.DisconnectDevice(info.DockIp, device));
                }

                this._managerTracer.WriteWarningLog(
                    "UsbOverIpManager.UnDock() - USB Over IP wrapper is (null) - returning false");
                return (false);
            }
        }

        private bool UnDockDevice(UsbServer server, UsbDevice device)
        {
            lock (this._dockLocker)
            {
                // As with the adapter overload, a missing server counts as nothing to undock and
                // returns true.
                if (server == null)
                {
                    this._managerTracer.WriteWarningLog("UsbOverIpManager.UnDock() - No Usb Server provided");
                    return (true);
                }

                if (this._usbOverIpProvider != null)
                {
                    return (this._usbOverIpProvider.DisconnectDevice(server, device));
                }

                this._managerTracer.WriteWarningLog(
                    "UsbOverIpManager.UnDock() - USB Over IP wrapper is (null) - returning false");
                return (false);
            }
        }

        /// <summary>
        /// Reads without the dock lock, so it can run while a connect or disconnect is in progress.
        /// </summary>
        public UsbDevice[] GetDevices(AdapterInfo info)
        {
            if (info == null)
            {
                return (null);
            }

            if (this._usbOverIpProvider != null)
            {
                return (this._usbOverIpProvider.GetDevices(info.DockIp));
            }

            return (null);
        }

        /// <summary>
        /// The server is passed on as given, with no null check, unlike the adapter overload.
        /// </summary>
        public UsbDevice[] GetDevices(UsbServer server)
        {
            if (this._usbOverIpProvider != null)
            {
                return (this._usbOverIpProvider.GetDevices(server));
            }

            return (null);
        }

        /// <summary>
        /// A null address returns null before the provider is called.
        /// </summary>
        public UsbServer GetServer(IPAddress dockIp)
        {
            if (dockIp == null)
            {
                return (null);
            }

            if (this._usbOverIpProvider != null)
            {
                return (this._usbOverIpProvider.GetServer(dockIp));
            }

            return (null);
        }
    }
}
