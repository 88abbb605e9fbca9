/*
 * Implements the provider contract on top of SilexWrapper, keeping a list of Silex servers keyed
 * by IP address. AddServer resolves an address to an SXPSERVER record, retrying up to three times,
 * and adds it unless that IP is already listed; RemoveServer drops entries by IP.
 * ConnectAllDevices and DisconnectAllDevices walk the list, enumerate each server's devices, and
 * attach or detach them according to IpPc. The per-device and query methods ignore the list and
 * work from an IPAddress or UsbServer argument. They convert between the wrapper's structs and
 * UsbDevice or UsbServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;


namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.Silex
{
    internal class UsbOverIpProvider : IUsbOverIpProvider
    {
        /// <summary>
        /// Static, so every instance shares one lock. AddServer, RemoveServer, ConnectAllDevices
        /// and DisconnectAllDevices serialize on it; the single-device and query methods do not
        /// take it.
        /// </summary>
        private static readonly object _lockSilexActivity = new object();

        private readonly Tracer _managerTracer;
        private SilexWrapper _silexWrapper;
        /// <summary>
        /// Servers registered through AddServer and matched by dwIp. The bulk connect and
        /// disconnect loops visit them in insertion order.
        /// </summary>
        private List<SXPSERVER> _curTargetServers;
        /// <summary>
        /// Set to the last successful result of getTargetDevices.
        /// </summary>
        private SXUSBDEVICE[] _curTargetDevices;

        /// <summary>
        /// Private, and chained from the public constructor, so an instance cannot be created
        /// without a tracer.
        /// </summary>
        private UsbOverIpProvider()
        {
        }

        public UsbOverIpProvider(Tracer managerTracer) : this()
        {
            _managerTracer = managerTracer;
            // Each instance gets its own wrapper, while the lock above is shared by all instances.
            _silexWrapper    = new SilexWrapper();
            _curTargetServers = new List<SXPSERVER>();
        }

        /// <summary>
        /// The port argument is not used; servers are identified by IP alone. Returns false only
        /// when the lookup fails after its retries. An IP that is already listed is left as it is
        /// and the call still returns true.
        /// </summary>
        public bool AddServer(string address, int port)
        {
            lock (_lockSilexActivity)
            {
                _managerTracer.WriteDebugLog($"UsbOverIpProvider: adding Silex server on {address}...");

                SXPSERVER targetServer;
                // The lookup retries while this method holds the shared lock. A missing server
                // therefore blocks the other locked methods for about a second.
                if (!getTargetServer(address, out targetServer))
                {
                    return false;
                }

                // Compares the raw uint IPs, so an address is never listed twice.
                if (_curTargetServers.Where(server => server.dwIp.Equals(targetServer.dwIp)).Count() == 0)
                {
                    _curTargetServers.Add(targetServer);
                }
                else
                {
                    _managerTracer.WriteErrorLog($"UsbOverIpProvider: failed to find Silex server on {address}");
                }
                return true;
            }
        }


        /// <summary>
        /// The port is ignored. RemoveAll deletes every entry with that IP and returns false when
        /// nothing matched. IPAddress.Parse throws FormatException for text that is not an IP
        /// address.
        /// </summary>
        public bool RemoveServer(string address, int port)
        {
            lock (_lockSilexActivity)
            {
                uint serverIPAddress = getIpAddressUint(address);

                if (_curTargetServers.RemoveAll(server => server.dwIp.Equals(serverIPAddress)) <= 0)
                {
                    return false;
                }
                return true;
            }
        }

        public bool ConnectAllDevices()
        {
            lock(_lockSilexActivity)
            {
                foreach (var targetSilexServer in _curTargetServers)
                {
                    SXUSBDEVICE[] targetDevices;
                    // If enumeration fails, the server is dropped from the list and the whole call
                    // returns false. Servers later in the list are not visited on this pass.
                    if (!getTargetDevices(targetSilexServer, out targetDevices))
                    {
                        _managerTracer.WriteWarningLog($"UsbOverIpProvider: failed to access server on {targetSilexServer.szHostName}, removing it from the list");
                        // Returning right after Remove is required. Continuing the foreach over
                        // the modified List would throw InvalidOperationException.
                        _curTargetServers.Remove(targetSilexServer);
                        return false;
                    }

                    // A server that reports zero devices also returns false here and ends the
                    // loop, but unlike an unreachable server it stays listed.
                    if (!connectTargetDevices(targetSilexServer, targetDevices))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool DisconnectAllDevices()
        {
            lock(_lockSilexActivity)
            {
                foreach(var targetSilexServer in _curTargetServers)
                {
                    SXUSBDEVICE[] targetDevices;
                    // Failure handling matches ConnectAllDevices. An unreachable server is removed
                    // and the call returns immediately, which avoids enumerating the modified
                    // list.
                    if (!getTargetDevices(targetSilexServer, out targetDevices))
                    {
                        _managerTracer.WriteWarningLog($"UsbOverIpProvider: failed to access server on {targetSilexServer.szHostName}, removing it from the list");
                        _curTargetServers.Remove(targetSilexServer);
                        return false;
                    }

                    if (!disconnectTargetDevices(targetSilexServer, targetDevices))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Resolves an IP string to a server record through GetDeviceServerInfo. On failure
        /// targetServer stays a default SXPSERVER, with a null MAC array and zero IP, and the
        /// method returns false.
        /// </summary>
        private bool getTargetServer(string address, out SXPSERVER targetServer)
        {
            targetServer = new SXPSERVER();

            bool found = false;

            uint serverIPAddress = getIpAddressUint(address);

            // Trace of the loop: maxTries starts at 3, and the check sees 2, 1, then 0, so the
            // body runs at most three times. Every miss, including the last, sleeps 333 ms, so a
            // total miss costs about 1 s.
            int maxTries = 3;
            int currentTry = 0;
            do
            {
                var targetServerNullable = _silexWrapper.GetDeviceServerInfo(serverIPAddress);
                if (targetServerNullable != null)
                {
                    targetServer = targetServerNullable.Value;

                    _managerTracer.WriteDebugLog($"UsbOverIpProvider: Detected {targetServer.szMachineType} Server on {targetServer.szHostName}");

                    found = true;
                }
                else
                {
                    // The pre-increment numbers the attempts 1 to 3 in the log.
                    _managerTracer.WriteErrorLog($"UsbOverIpProvider: Silex Server not found for IP {address}. Try #{++currentTry}.");

                    
                    Thread.Sleep(333);
                }

                if (found)
                {
                    break;
                }
            } while (--maxTries > 0);

            return found;
        }

        private uint getIpAddressUint(string ipAddress)
        {
            return BitConverter.ToUInt32(IPAddress.Parse(ipAddress).GetAddressBytes(), 0);
        }

        /// <summary>
        /// Returns false with an empty, non-null array when EnumDevices returns null. An empty
        /// array from the wrapper counts as success.
        /// </summary>
        private bool getTargetDevices(SXPSERVER targetServer, out SXUSBDEVICE[] targetDevices)
        {
            targetDevices = new SXUSBDEVICE[0];
            bool result = false;

            var devices = _silexWrapper.EnumDevices(targetServer.dwIp);
            if (devices != null)
            {
                targetDevices = devices;
                _curTargetDevices = targetDevices;
                result = true;
            }
            else
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider: EnumDevices returned null...");
            }
            return result;
        }

        /// <summary>
        /// Attaches only devices whose IpPc is 0, the value that disconnectTargetDevices treats as
        /// not connected. Returns false for an empty list or if any attach fails. A failure does
        /// not stop the loop, so the remaining devices are still tried.
        /// </summary>
        private bool connectTargetDevices(SXPSERVER targetServer, SXUSBDEVICE[] targetDevices)
        {
            if (targetDevices.Count() == 0)
            {
                return false;
            }

            bool result = true;
            foreach (var targetDevice in targetDevices)
            {
                if (targetDevice.IpPc == 0)
                {
                    _managerTracer.WriteDebugLog($"UsbOverIpProvider: Connect {targetDevice.Location},{targetDevice.PortName},{targetDevice.DeviceName}...");

                    if (!_silexWrapper.ConnectDevice(targetServer, targetDevice))
                    {
                        _managerTracer.WriteErrorLog($"UsbOverIpProvider: Failed connecting to {targetDevice.Location},{targetDevice.PortName},{targetDevice.DeviceName}!");

                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks the server up again, with up to three tries, instead of using the registered list.
        /// It then attaches the device through UsbDevice's explicit SXUSBDEVICE conversion, without
        /// the shared lock.
        /// </summary>
        public bool ConnectDevice(IPAddress serverAddress, UsbDevice device)
        {
            SXPSERVER targetServer;
            if (!getTargetServer(serverAddress.ToString(), out targetServer))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.ConnectDevice: Failed to find server {serverAddress}!");
                return false;
            }

            if (!_silexWrapper.ConnectDevice(targetServer, (SXUSBDEVICE)device))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.ConnectDevice: Failed connecting to {device.Location},{device.PortName},{device.DeviceName}!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the caller's UsbServer through its explicit SXPSERVER conversion. This skips the
        /// lookup and its retry delay; a null server returns false.
        /// </summary>
        public bool ConnectDevice(UsbServer server, UsbDevice device)
        {
            if (server == null)
            {
                _managerTracer.WriteDebugLog("ConnectDevice - no Usb Server provided");
                return false;
            }

            if (!_silexWrapper.ConnectDevice((SXPSERVER)server, (SXUSBDEVICE)device))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.ConnectDevice: Failed connecting to {device.Location},{device.PortName},{device.DeviceName}!");
                return false;
            }
            return true;

        }


        /// <summary>
        /// Mirrors the IPAddress overload of ConnectDevice: a lookup with retries, then a detach.
        /// </summary>
        public bool DisconnectDevice(IPAddress serverAddress, UsbDevice device)
        {
            SXPSERVER targetServer;
            if (!getTargetServer(serverAddress.ToString(), out targetServer))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.DisconnectDevice: Failed to find server {serverAddress}!");
                return false;
            }

            if (!_silexWrapper.DisconnectDevice(targetServer, (SXUSBDEVICE)device))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.DisconnectDevice: Failed disconnecting from {device.Location},{device.PortName},{device.DeviceName}!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors ConnectDevice(UsbServer, UsbDevice). A null server logs an error and returns
        /// false.
        /// </summary>
        public bool DisconnectDevice(UsbServer server, UsbDevice device)
        {
            if (server == null)
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.DisconnectDevice: No Usb Server provided");
                return false;
            }

            if (!_silexWrapper.DisconnectDevice((SXPSERVER)server, (SXUSBDEVICE)device))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.DisconnectDevice: Failed disconnecting from {device.Location},{device.PortName},{device.DeviceName}!");
                return false;
            }

            return true;
        }


        /// <summary>
        /// An empty list returns false, as in connectTargetDevices. Any failed detach makes the
        /// result false, but the loop still continues through the rest.
        /// </summary>
        private bool disconnectTargetDevices(SXPSERVER targetServer, SXUSBDEVICE[] targetDevices)
        {
            if (targetDevices.Count() == 0)
            {
                return false;
            }

            bool result = true;
            _managerTracer.WriteDebugLog($"UsbOverIpProvider: disconnectTargetDevices...");
            foreach (var targetDevice in targetDevices)
            {
                if (targetDevice.IpPc != 0) //disconnect only connected ones
                {
                    _managerTracer.WriteDebugLog($"\tDisconnect: {targetDevice.Location},{targetDevice.PortName},{targetDevice.DeviceName}...");

                    if (!_silexWrapper.DisconnectDevice(targetServer, targetDevice))
                    {
                        _managerTracer.WriteErrorLog($"Failed disconnecting to {targetDevice.Location},{targetDevice.PortName},{targetDevice.DeviceName}!");

                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves the server first, with up to three tries, so its host name can be stamped on
        /// each device, then enumerates by the same address. Each device costs two more wrapper
        /// calls: GetDeviceStatus, and GetDeviceInstance by location. Returns null if the server is
        /// not found or enumeration fails, and an empty array when the server has no devices.
        /// </summary>
        public UsbDevice[] GetDevices(IPAddress dockIp)
        {
            SXPSERVER targetServer;
            if (!getTargetServer(dockIp.ToString(), out targetServer))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.GetDevices: Failed to find server {dockIp}!");
                return null;
            }

            uint dockIpAddress = BitConverter.ToUInt32(dockIp.GetAddressBytes(), 0);

            SXUSBDEVICE[] sxDevices = _silexWrapper.EnumDevices(dockIpAddress);

            if (sxDevices != null)
            {
                // ToArray runs the projection here, so all status and instance lookups finish
                // before the method returns rather than on a later enumeration.
                return sxDevices.Select(d => new UsbDevice(d)
                {
                    UsbDeviceStatus = _silexWrapper.GetDeviceStatus(targetServer, d),
                    ServerName      = targetServer.szHostName,
                    InstanceId      = _silexWrapper.GetDeviceInstance(dockIpAddress, d.Location)
                })
                        .ToArray();
            }
            return null;
        }


        /// <summary>
        /// Takes the given UsbServer as is, with no lookup or retries. Unlike the IPAddress
        /// overload it leaves InstanceId unset. A null server throws NullReferenceException when
        /// IpAddress is read.
        /// </summary>
        public UsbDevice[] GetDevices(UsbServer server)
        {
            var sxDevices = _silexWrapper.EnumDevices(BitConverter.ToUInt32(server.IpAddress.GetAddressBytes(), 0));

            if (sxDevices != null)
            {
                return sxDevices.Select(d => new UsbDevice(d)
                {
                    UsbDeviceStatus = _silexWrapper.GetDeviceStatus((SXPSERVER)server, d),
                    ServerName = server.HostName
                }).ToArray();
            }
            return null;
        }


        /// <summary>
        /// EnumServers(null) returns every server the wrapper reports. Entries with dwIp 0 are
        /// dropped before conversion, and null is passed through when the wrapper returns null.
        /// </summary>
        public UsbServer[] GetServers()
        {
            var sxServers = _silexWrapper.EnumServers(null);

            if (sxServers != null)
            {
                return sxServers.Where(s => s.dwIp != 0).Select(d => new UsbServer(d)).ToArray();
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup, with up to three tries, as the other IPAddress methods; returns
        /// null when the server is not found.
        /// </summary>
        public UsbServer GetServer(IPAddress server)
        {
            SXPSERVER targetServer;
            if (!getTargetServer(server.ToString(), out targetServer))
            {
                _managerTracer.WriteErrorLog($"UsbOverIpProvider.ConnectDevice: Failed to find server {server}!");
                return null;
            }
            return new UsbServer(targetServer);
        }
    }
}
