/*
 * Implements the provider contract by running USB Redirector's command-line shell from a fixed
 * install path through CliCommand. AddServer registers a server as address:port and turns
 * automatic connection on for it; RemoveServer turns it off and removes the server. Both methods
 * check that the executable exists and that the address passes a host-name check before any
 * command line is built. The bulk connect and disconnect calls return true without running
 * anything, and ConnectedDevices is always an empty array.
 */
using System;
using System.IO;
using System.Net;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.UsbRedirector
{
    internal class UsbOverIpProvider : IUsbOverIpProvider
    {
        private readonly Tracer _managerTracer;

        /// <summary>
        /// Checked with File.Exists on every AddServer and RemoveServer call. No command runs when
        /// the file is absent.
        /// </summary>
        private readonly string _pathToCli;


        private UsbOverIpProvider()
        {
        }

        public UsbOverIpProvider(Tracer managerTracer) : this()
        {
            _managerTracer = managerTracer;
            _pathToCli = @"C:\Program Files\USB Redirector\usbrdrsh.exe";

        }

        /// <summary>
        /// Uri.CheckHostName returns Unknown for null, empty text, and anything that is not a DNS
        /// name or an IPv4/IPv6 literal. Text with spaces or quotes is therefore rejected before it
        /// is put into an argument string.
        /// </summary>
        private static bool isSafeAddress(string address)
        {
            return Uri.CheckHostName(address) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// Runs addserver and then autoconnect on, in that order. The first command that does not
        /// report Success ends the call with false. If autoconnect fails, the server stays added.
        /// </summary>
        public bool AddServer(string address, int port)
        {
            _managerTracer.WriteDebugLog("UsbOverIpWrapper.Dock to IP dock: Sending addserver command");

#region Add server
            if (!File.Exists(_pathToCli))
            {
                _managerTracer.WriteDebugLog("UsbOverIpWrapper.Dock to IP dock: No usbrdsh.exe found. Please check USbRedirector installation");
                return false;
            }

            if (!isSafeAddress(address))
            {
                _managerTracer.WriteErrorLog("UsbOverIpWrapper.Dock to IP dock: Invalid server address");
                return false;
            }

            //usbrdsh.exe -addserver 172.27.115.20:32032
            using (var cmd = new CliCommand(_pathToCli, $"-addserver {address}:{port}", 0, _managerTracer))
            {
                var output = cmd.Run();
                // Logs the command output on success; otherwise it logs the CommandResult name,
                // such as TimedOut.
                _managerTracer.WriteDebugLog($"UsbOverIpWrapper.Dock to IP dock: addserver command returned: {(output.Result == CommandResult.Success ? output.Output : output.Result.ToString())}");
                if (output.Result != CommandResult.Success) return false;
            }

            _managerTracer.WriteDebugLog("UsbOverIpWrapper.Dock to IP dock: Sending autoconnect on command");
            //usbrdsh.exe -autoconnect on -server 172.27.115.20:32032
            using (var cmd = new CliCommand(_pathToCli, $"-autoconnect on -server {address}:{port}", 0, _managerTracer))
            {
                var output = cmd.Run();
                _managerTracer.WriteDebugLog($"UsbOverIpWrapper.Dock to IP dock: autonnect on command returned: {(output.Result == CommandResult.Success ? output.Output : output.Result.ToString())}");
                if (output.Result != CommandResult.Success) return false;
            }

#endregion
            return true;
        }

        /// <summary>
        /// A null or empty address skips both commands and still returns true. Command results are
        /// logged but never checked, so any call that passes the file and address checks returns
        /// true.
        /// </summary>
        public bool RemoveServer(string address, int port)
        {
            #region Remove Server
            if (!File.Exists(_pathToCli))
            {
                _managerTracer.WriteDebugLog("UsbOverIpWrapper.Dock to IP dock: No usbrdsh.exe found. Please check USbRedirector installation");
                return false;
            }

            if (!string.IsNullOrEmpty(address) && !isSafeAddress(address))
            {
                _managerTracer.WriteErrorLog("UsbOverIpWrapper.Undock from IP dock: Invalid server address");
                return false;
            }

            if (!string.IsNullOrEmpty(address))
            {
                _managerTracer.WriteDebugLog("UsbOverIpWrapper.Undock from IP dock: Sending autoconnect off command");

                //usbrdsh.exe -autoconnect off -server 172.27.115.20:32032
                using (var cmd2 = new CliCommand(_pathToCli, $"-autoconnect off -server {address}:{port}", 0, _managerTracer))
                {
                    // autoconnect off is sent before remserver, and its result does not stop the
                    // removal from being attempted.
                    var output = cmd2.Run();
                    _managerTracer.WriteDebugLog($"UsbOverIpWrapper.Undock from IP dock: autonnect off command returned: {(output.Result == CommandResult.Success ? output.Output : output.Result.ToString())}");

                }

                _managerTracer.WriteDebugLog("OnDisconnected from IP dock: Sending removeserver command");

                //Remove server
                //usbrdsh.exe -remserver 172.27.115.20:32032
                using (var cmd = new CliCommand(_pathToCli, $"-remserver {address}:{port}", 0, _managerTracer))
                {
                    var output = cmd.Run();
                    _managerTracer.WriteDebugLog($"UsbOverIpWrapper.Undock from IP dock: removeserver command returned: {(output.Result == CommandResult.Success ? output.Output : output.Result.ToString())}");
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Returns a new empty array on every read.
        /// </summary>
        public UsbDevice[] ConnectedDevices { get { return new UsbDevice[0]; } }

        /// <summary>
        /// Runs no command and returns true whatever state the servers are in; DisconnectAllDevices
        /// behaves the same.
        /// </summary>
        public bool ConnectAllDevices()
        {
            return true;
        }

        public bool DisconnectAllDevices()
        {
            return true;
        }

        public UsbDevice[] GetDevices(IPAddress dockIp)
        {
            throw new System.NotImplementedException();
        }

        public UsbServer[] GetServers()
        {
            throw new System.NotImplementedException();
        }

        public bool ConnectDevice(IPAddress serverAddress, UsbDevice device)
        {
            throw new System.NotImplementedException();
        }

        public bool DisconnectDevice(IPAddress serverAddress, UsbDevice device)
        {
            throw new System.NotImplementedException();
        }

        public UsbServer GetServer(IPAddress server)
        {
            throw new System.NotImplementedException();
        }

        public bool ConnectDevice(UsbServer server, UsbDevice device)
        {
            throw new System.NotImplementedException();
        }

        public bool DisconnectDevice(UsbServer server, UsbDevice device)
        {
            throw new System.NotImplementedException();
        }

        public UsbDevice[] GetDevices(UsbServer server)
        {
            throw new System.NotImplementedException();
        }
    }
}
