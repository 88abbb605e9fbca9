/*
 * Connects to docking stations over a wireless link, docks and undocks their USB devices through a
 * USB-over-IP server, and keeps per-dock profiles. It converts between its own public types and
 * the types of the link, USB-over-IP and profile managers through static AutoMapper maps, which
 * the static constructor registers before any instance exists. The static constructor also loads a
 * shared table of USB vendor and product names, used to label devices. A dock is first found in
 * scan results, its adapter IP and gateway are resolved, and then the USB server at that address
 * is asked to dock devices. Docking ends by re-reading device states to decide between full
 * success, partial success and failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Net;
using DockingManager.LinkManager;
using DockingManager.ProfileManager;
using DockingManager.UsbOverIpManager;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using AutoMapper;

namespace DockingManager
{
    /// <summary>
    /// Public entry point that owns one link manager, one USB-over-IP manager and one profile
    /// manager; Dispose releases all three.
    /// </summary>
    public class DockingManager : IDockingManager, IDisposable
    {
        /// <summary>
        /// One tracer shared by all instances and by the static helpers such as Ping.
        /// </summary>
        private static readonly Tracer _managerTracer = new Tracer("DockingManager");

        /// <summary>
        /// Maps a vendor id to a tuple of (vendor name, product id to product name). It starts
        /// empty and stays empty if neither the file nor the embedded resource can be parsed.
        /// </summary>
        private static Dictionary<uint, Tuple<string, Dictionary<uint, string>>> DevicesList =
            new Dictionary<uint, Tuple<string, Dictionary<uint, string>>>();

        static DockingManager()
        {
            try
            {
                // Maps are registered in both directions so objects can go to a manager and come
                // back as the public type; they must exist before any Mapper.Map call in the
                // instance methods.
                Mapper.CreateMap<DockResult, UsbOverIpManager.DockResult>();
                Mapper.CreateMap<UsbOverIpManager.DockResult, DockResult>();
                Mapper.CreateMap<UsbDevice, UsbOverIpManager.UsbDevice>();
                Mapper.CreateMap<UsbOverIpManager.UsbDevice, UsbDevice>();
                Mapper.CreateMap<UsbServer, UsbOverIpManager.UsbServer>();
                Mapper.CreateMap<UsbOverIpManager.UsbServer, UsbServer>();

                Mapper.CreateMap<PairingResult, LinkManager.PairingResult>();
                Mapper.CreateMap<LinkManager.PairingResult, PairingResult>();
                Mapper.CreateMap<DockDevicesInfo, LinkManager.DockDevicesInfo>();
                Mapper.CreateMap<LinkManager.DockDevicesInfo, DockDevicesInfo>();
                Mapper.CreateMap<AthDockSvcParams, LinkManager.AthDockSvcParams>();
                Mapper.CreateMap<LinkManager.AthDockSvcParams, AthDockSvcParams>();
                Mapper.CreateMap<NetworkEntry, LinkManager.NetworkEntry>();
                Mapper.CreateMap<LinkManager.NetworkEntry, NetworkEntry>();
                Mapper.CreateMap<DockStation, LinkManager.DockStation>();
                // The reverse dock conversion builds a new DockStation from the mapped
                // NetworkEntries alone, so other fields of the link manager's dock are not copied
                // by this map.
                Mapper.CreateMap<LinkManager.DockStation, DockStation>()
                    .ConvertUsing(old => new DockStation(Mapper.Map<List<NetworkEntry>>(old.NetworkEntries)));

                // Only the DockStation-to-profile-manager direction is needed, because profile
                // manager calls take a dock but return profiles.
                Mapper.CreateMap<DockStation, ProfileManager.DockStation>();
                Mapper.CreateMap<ProfileManager.Profile, Profile>();
                Mapper.CreateMap<Profile, ProfileManager.Profile>();

                // One-way maps: adapter info and disconnect arguments only flow from the link
                // manager out to callers.
                Mapper.CreateMap<LinkManager.NetworkAdapterInfo, NetworkAdapterInfo>();
                Mapper.CreateMap<LinkManager.EventArgs.DisconnectedEventArgs, EventArgs.DisconnectedEventArgs>();
            }
            catch (Exception exc)
            {
                throw exc;
            }

            try
            {
                // The list file is looked for next to the executing assembly, so a file placed
                // there overrides the embedded copy.
                var deviceListFilePath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "devices.list");

                List<String> list = new List<string>();
                using (StreamReader sr = File.OpenText(deviceListFilePath))
                {
                    String input;
                    while ((input = sr.ReadLine()) != null)
                    {
                        list.Add(input);
                    }
                }
                // Any failure here, from a missing file to a duplicate key thrown by
                // Dictionary.Add during parsing, moves on to the embedded resource.
                DevicesList = ParseDevicesList(list.ToArray());
            }
            catch
            {
                try
                {
                    // The resource text is split on CRLF or LF with empty lines dropped; if this
                    // also throws, the exception is swallowed and DevicesList keeps its empty
                    // initial value.
                    DevicesList = ParseDevicesList(Resource.DevicesList.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Each instance builds its own managers; the instance constructor subscribes to link
        /// events and Dispose unsubscribes before disposing them.
        /// </summary>
        private readonly LinkManager.LinkManager _linkManager = new LinkManager.LinkManager();
        private readonly UsbOverIpManager.UsbOverIpManager _usbOverIpManager = new UsbOverIpManager.UsbOverIpManager();
        private readonly ProfileManager.ProfileManager _profileManager = new ProfileManager.ProfileManager();

        public DockingManager()
        {
            // Link events are subscribed here and removed in Dispose, in the same three-handler
            // set.
            _linkManager.L3Connected += LinkManagerL3Connected;
            _linkManager.Disconnected += LinkManagerDisconnected;
            _linkManager.Disconnecting += LinkManagerDisconnecting;
        }

        private void LinkManagerL3Connected(object sender, LinkManager.NetworkEntry e)
        {
        }

        /// <summary>
        /// Forwards the link manager's event with this object as sender and the arguments mapped to
        /// the public type; with no subscribers nothing is mapped.
        /// </summary>
        private void LinkManagerDisconnected(object sender, LinkManager.EventArgs.DisconnectedEventArgs e)
        {
            if (Disconnected != null)
            {
                Disconnected(this, Mapper.Map<EventArgs.DisconnectedEventArgs>(e));
            }
        }

        /// <summary>
        /// Same forwarding as LinkManagerDisconnected, for the event raised before the disconnect.
        /// </summary>
        private void LinkManagerDisconnecting(object sender, LinkManager.EventArgs.DisconnectedEventArgs e)
        {
            if (Disconnecting != null)
            {
                Disconnecting(this, Mapper.Map<EventArgs.DisconnectedEventArgs>(e));
            }
        }

        public event EventHandler<EventArgs.DisconnectedEventArgs> Disconnecting;

        public event EventHandler<EventArgs.DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Finds the dock's IP for a local adapter: the adapter's gateway if present, otherwise the
        /// adapter address with its last octet set to 1. With useCache it tries once and skips the
        /// ping; without it, it retries and then checks reachability. It returns null when the
        /// adapter is missing, no usable IP appears, or the ping fails.
        /// </summary>
        private AdapterInfo GetAdapterIpInfo(Guid adapterId, bool useCache = true, int pingRetries = 1)
        {
            // With useCache the do-while runs once; otherwise up to 21 passes with a 500 ms sleep
            // after each non-gateway pass, about 10.5 s at worst.
            var retryCountLeft = useCache ? 1 : 21;
            var counter = 0;
            string ip = null;
            NetworkAdapterInfo adapterInfo;
            do
            {
                _managerTracer.WriteDebugLog($"GetAdapterIpInfo - Try #{++counter} to get Dock IP");
                adapterInfo = GetNetworkAdapterInfo(adapterId);
                if (adapterInfo == null)
                {
                    _managerTracer.WriteDebugLog("GetAdapterIpInfo - Dock IP detection failed: Adapter was not found: " +
                                                 adapterId);
                    return null;
                }
                // A non-empty gateway wins at once and breaks before the sleep, so the link-local
                // check after the loop is the only filter it meets.
                var gateway = adapterInfo.Gateway;
                if (gateway != null)
                {
                    ip = gateway.ToString();
                    if (!String.IsNullOrEmpty(ip))
                    {
                        _managerTracer.WriteDebugLog("GetAdapterIpInfo - Got IP address from Gateway: " + ip);
                        break;
                    }
                }
                if (adapterInfo.Address != null)
                {
                    var parts = adapterInfo.Address.ToString().Split('.');
                    parts[3] = "1";
                    ip = string.Join(".", parts);
                    _managerTracer.WriteDebugLog("GetAdapterIpInfo - Got IP address from Gateway: " + ip);
                }
                Thread.Sleep(500);
                // A 169.254 address means no lease was given yet, so the loop keeps waiting for a
                // routable one.
                if (!String.IsNullOrEmpty(ip) && !ip.StartsWith("169.254"))
                    break;
            } while (--retryCountLeft > 0);

            // Repeats the check because the loop can also end by running out of passes with an
            // empty or link-local result.
            if (String.IsNullOrEmpty(ip) || ip.StartsWith("169.254"))
            {
                _managerTracer.WriteDebugLog("GetAdapterIpInfo - Dock IP detection failed: IP address not assigned");
                return null;
            }
            var noPingResult = false;
            // In cache mode pingResult starts true, so no ping is sent and the method succeeds
            // once an IP is found.
            var pingResult = useCache;
            _managerTracer.WriteDebugLog("GetAdapterIpInfo - Dock IP detection success: " + ip);
            if (!useCache)
            {
                // The ping runs on a task bounded to 5 s. With 21 retries at up to 120 ms timeout
                // plus 200 ms sleep each, about 6.7 s, the wait can end first.
                var t = Task.Run(() => Ping(ip, pingRetries));
                if (t.Wait(5000))
                {
                    pingResult = t.Result;
                    if (pingResult)
                    {
                        _managerTracer.WriteDebugLog("GetAdapterIpInfo - Ping success: " + ip);
                    }
                    else
                    {
                        _managerTracer.WriteDebugLog("GetAdapterIpInfo - Ping failed: " + ip);
                    }
                }
                else
                {
                    _managerTracer.WriteDebugLog($"GetAdapterIpInfo - Ping {ip} task was canceled due to timeout!");
                    // A ping that outlives the wait counts as success, but NoPing is set so
                    // callers can report NoPing if docking later fails.
                    noPingResult = pingResult = true;
                }
            }
            if (!pingResult)
            {
                return null;
            }
            // The result carries the adapter's own address, the resolved dock IP and the adapter
            // description.
            return new AdapterInfo(adapterId, adapterInfo.Address, IPAddress.Parse(ip), adapterInfo.Description) { NoPing = noPingResult };
        }

        /// <summary>
        /// Sends ICMP echoes until one succeeds or retries run out; because it is a do-while, a
        /// retries value of 0 or less still makes one attempt.
        /// </summary>
        private static bool Ping(string ip, int retries)
        {
            var pingResult = false;
            var counter = 0;
            do
            {
                try
                {
                    using (var pingSender = new System.Net.NetworkInformation.Ping())
                    {
                        var options = new System.Net.NetworkInformation.PingOptions
                        {
                            DontFragment = true,
                            Ttl = 128
                        };
                        // A fixed 32-byte ASCII payload sent unfragmented with TTL 128.
                        var data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                        var buffer = System.Text.Encoding.ASCII.GetBytes(data);
                        // 120 ms per echo keeps each attempt short; the 200 ms sleep below follows
                        // every attempt, including a successful one.
                        const int timeout = 120;
                        var reply = pingSender.Send(ip, timeout, buffer, options);
                        pingResult = reply.Status == System.Net.NetworkInformation.IPStatus.Success;
                        _managerTracer.WriteDebugLog($"Try #{++counter} to ping {ip} result: {reply.Status}");
                    }
                }
                catch (Exception ex)
                {
                    // An exception from Send is logged and treated as a failed attempt; the loop
                    // goes on.
                    _managerTracer.WriteDebugLog(String.Format("Exception while Ping {0}: {1}", ip, ex.Message));
                }
                Thread.Sleep(200);
                if (pingResult)
                    break;
            } while (--retries > 0);
            return pingResult;
        }

        /// <summary>
        /// Returns every adapter the link manager reports, mapped to the public type, because no
        /// filter is passed.
        /// </summary>
        public IEnumerable<NetworkAdapterInfo> GetAllNetworkInterfaces()
        {
            return GetNetworkAdaptersInfo();
        }

        /// <summary>
        /// Runs the blocking GetAdapterIpInfo, with its sleeps and ping wait, on the thread pool so
        /// async callers are not held.
        /// </summary>
        private async Task<AdapterInfo> GetAdapterIpInfoAsync(Guid adapterId, bool useCache = true, int pingRetries = 1)
        {
            var t = new Task<AdapterInfo>(() => GetAdapterIpInfo(adapterId, useCache, pingRetries));
            t.Start();
            return await t;
        }

        /// <summary>
        /// Reads the tab-indented product lines that follow a vendor line, starting at startIndex.
        /// On a line that does not parse, startIndex is set to one before it, so the caller's loop
        /// increment lands on that line and reads it as the next vendor.
        /// </summary>
        private static Dictionary<uint, string> GetDevIds(string[] lines, ref int startIndex)
        {
            var res = new Dictionary<uint, string>();
            if (lines == null)
            {
                return res;
            }
            for (var i = startIndex; i < lines.Length; i++)
            {
                var line = lines[i];
                // Blank lines and lines starting with '#' are skipped inside a block and do not
                // end it.
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
                    continue;
                // Only lowercase hex ids are accepted; a line with uppercase hex or no leading tab
                // ends the block. A failed match leaves group 1 empty, so TryParse fails and the
                // exit branch below runs.
                var exp = new Regex(@"^\t([0-9a-f]{4})\s+(.*)$");
                var match = exp.Match(line);
                if (match.Groups.Count < 2)
                {
                    startIndex = i - 1;
                    break;
                }
                uint num;
                if (!uint.TryParse(match.Groups[1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                    out num))
                {
                    // If the block runs to the end of the array, startIndex keeps the value passed
                    // in and the caller walks over the product lines again, where the vendor
                    // pattern does not match them.
                    startIndex = i - 1;
                    break;
                }
                // Dictionary.Add throws on a product id repeated within one vendor, which aborts
                // the whole parse in the static constructor.
                res.Add(num, match.Groups[2].ToString().Trim());
            }
            return res;
        }

        /// <summary>
        /// Builds the vendor table. For lines "1234  Alpha", "\t0001  Beta", "5678  Gamma": vendor
        /// 0x1234 gets {0x0001: "Beta"}, GetDevIds stops at the Gamma line and sets i back by one,
        /// and the loop then parses 0x5678.
        /// </summary>
        private static Dictionary<uint, Tuple<string, Dictionary<uint, string>>> ParseDevicesList(string[] arrLines)
        {
            var res = new Dictionary<uint, Tuple<string, Dictionary<uint, string>>>();
            if (arrLines == null || arrLines.Length < 1)
            {
                return res;
            }
            for (var i = 0; i < arrLines.Length; i++)
            {
                var line = arrLines[i];
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
                    continue;
                // A vendor line is four lowercase hex digits at column 0 followed by whitespace
                // and the name; lines that do not match are skipped.
                var exp = new Regex(@"^([0-9a-f]{4})\s+(.*)$");
                var match = exp.Match(line);
                uint num;
                if (match.Groups.Count >= 2 &&
                    uint.TryParse(match.Groups[1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num))
                {
                    // Moves past the vendor line so GetDevIds starts on its first product line;
                    // GetDevIds then sets i for the outer loop.
                    i++;
                    res.Add(num, new Tuple<string, Dictionary<uint, string>>(
                        match.Groups[2].ToString().Trim(),
                        GetDevIds(arrLines, ref i)));
                }
            }
            return res;
        }

        /// <summary>
        /// Builds the device list in two ways. First it uses the dock's own device table from the
        /// scan, matching client IPs against this machine's connected adapters. Then, if any entry
        /// is connected, it asks the USB server and usually prefers that answer. It can also move
        /// dock.ChosenNetworkEntry to the entry whose adapter holds a docked device.
        /// </summary>
        private UsbDevice[] GetDevices(DockStation dock)
        {
            var adapters = GetNetworkAdaptersInfo();
            // Collects the addresses of local adapters whose interface id is among the dock's
            // connected entries; a device whose client IP is in this set is docked here.
            var listOfActiveClientsToDock = adapters.Select(
                adapter => new
                {
                    adapter,
                    connectedIds = dock.NetworkEntries.Where(e => e.IsConnected).Select(e => e.InterfaceId)
                }).Where(a => a.connectedIds.Contains(a.adapter.Id)).Select(a => a.adapter.Address).ToArray();
            var res = new List<UsbDevice>();
            // Reads devices from the first entry that reports any device in use, since that
            // entry's table shows who holds what; otherwise it uses the chosen entry.
            var chosenNetworkEntry = dock.NetworkEntries.FirstOrDefault(e => e.DockParams.DockDevices.Any(d => d.InUseByWhom.Any(b => b != 0))) ?? dock.ChosenNetworkEntry;
            foreach (var dev in chosenNetworkEntry.DockParams.DockDevices)
            {
                // A zero vendor id marks an empty slot and is skipped.
                if (dev.Vid == 0)
                    continue;
                string vendorName = null;
                string devName = null;
                Tuple<string, Dictionary<uint, string>> vendor;
                if (DevicesList.TryGetValue(dev.Vid, out vendor))
                {
                    vendorName = vendor.Item1;
                }
                // Falls back to a generic name when the vendor is unknown, has an empty name, or
                // lacks this product id; vendorName stays null for an unknown vendor and shows as
                // "Unknown".
                if (string.IsNullOrEmpty(vendorName) || !vendor.Item2.TryGetValue(dev.Pid, out devName))
                {
                    devName = dev.Vid == 0x17e9 ? "Video adapter" : "USB Device";
                }
                // IsDocked: the device's client IP matches one of this machine's connected
                // addresses. IsBusy: a nonzero InUseByWhom entry, and when local addresses exist,
                // a client IP that is not ours.
                var device = new UsbDevice
                {
                    LocalIp = dev.ClientIpAddress,
                    Class = (UsbDeviceClass)dev.Cid,
                    IsDocked = (listOfActiveClientsToDock.Length > 0) && listOfActiveClientsToDock.Any(ip => ip != null && ip.Equals(dev.ClientIpAddress)),
                    IsBusy = (listOfActiveClientsToDock.Length == 0) ?
                        dev.InUseByWhom.Any(b => b != 0) :
                        dev.InUseByWhom.Any(b => b != 0) && !listOfActiveClientsToDock.Any(ip => ip != null && ip.Equals(dev.ClientIpAddress)),
                    DeviceName = String.Format("{0} ({1})", devName, vendorName ?? "Unknown"),
                    Vid = dev.Vid,
                    Pid = dev.Pid
                };
                res.Add(device);
            }

            // Points the dock at the entry whose adapter address equals the first docked device's
            // client IP, so later calls use the interface that actually holds the devices.
            if (res.Any(d => d.IsDocked))
            {
                var dockedDevice = res.First(d => d.IsDocked);
                var interfaceInfo = adapters.FirstOrDefault(a => a.Address != null && a.Address.Equals(dockedDevice.LocalIp));
                if (interfaceInfo != null)
                    dock.ChosenNetworkEntry = dock.NetworkEntries.FirstOrDefault(e => e.InterfaceId.Equals(interfaceInfo.Id));
            }

            // The server is only queried while some entry is connected; otherwise the scan-table
            // result is final.
            if (dock.NetworkEntries.Any(e => e.IsConnected))
            {
                // Uses the chosen entry if it is connected, otherwise the first connected one, and
                // resolves its IP in cache mode with one pass and no ping.
                var id = dock.ChosenNetworkEntry.IsConnected
                             ? dock.ChosenNetworkEntry.InterfaceId
                             : dock.NetworkEntries.First(e => e.IsConnected).InterfaceId;
                var adapterInfo = GetAdapterIpInfo(id);
                var devicesFromServer = Mapper.Map<UsbDevice[]>(_usbOverIpManager.GetDevices(adapterInfo));
                // A null server answer keeps the scan-table list.
                if (devicesFromServer == null)
                    return res.ToArray();

                foreach (var device in devicesFromServer.Where(d => !d.LocalIp.Equals(new IPAddress(0))))
                {
                    if (!listOfActiveClientsToDock.Any(ip => ip != null && ip.Equals(device.LocalIp)))
                    {
                        device.IsBusy = true;   // the device is busy somewhere, but I don't know where.
                    }
                    else
                    {
                        device.IsDocked = true; // the device is docked here.
                    }
                }
                if (devicesFromServer.Any(d => d.IsBusy))
                {
                    // When the server sees a busy device and the scan table disagrees about
                    // whether any device is busy, the scan-table list is returned instead.
                    if (res.Any(d => d.IsBusy) != devicesFromServer.Any(d => d.IsBusy))
                    {
                        return res.ToArray();   // Just use detection by L3 if it's better than Silex.
                    }
                }
                // Same chosen-entry update as above, based on the server's view.
                if (devicesFromServer.Any(d => d.IsDocked))
                {
                    var dockedDevice = devicesFromServer.First(d => d.IsDocked);
                    var interfaceInfo = adapters.FirstOrDefault(a => a.Address != null && a.Address.Equals(dockedDevice.LocalIp));
                    if (interfaceInfo != null)
                        dock.ChosenNetworkEntry = dock.NetworkEntries.FirstOrDefault(e => e.InterfaceId.Equals(interfaceInfo.Id));
                }
                return devicesFromServer;
            }
            return res.ToArray();
        }

        /// <summary>
        /// Turns raw scan results into public docks, fetching each dock's devices one at a time, so
        /// the total time grows with the number of docks.
        /// </summary>
        private async Task<DockStation[]> UpdateScanResultsWithDevicesAndNames(LinkManager.DockStation[] res)
        {
            var updated = new List<DockStation>();
            foreach (var dock in res)
            {
                var d = new DockStation(Mapper.Map<List<NetworkEntry>>(dock.NetworkEntries));
                d.Devices = await GetDevicesAsync(d);
                // A dock with no name takes the DockName of its lowest-Rank profile with the same
                // DockId; if there is none, it stays unnamed.
                if (String.IsNullOrWhiteSpace(dock.Name))
                {
                    var p = _profileManager.GetAll().Where(p1 => p1.DockId == dock.DockId)
                        .OrderBy(p1 => p1.Rank).FirstOrDefault();
                    if (p != null)
                        d.Name = p.DockName;
                }
                updated.Add(d);
            }
            return updated.ToArray();
        }

        /// <summary>
        /// Cached scan results mapped by network entries only, so Devices is not filled here.
        /// </summary>
        private DockStation[] GetCachedScanResults()
        {
            return _linkManager.GetCachedScanResults().Select(
                dock => new DockStation(Mapper.Map<List<NetworkEntry>>(dock.NetworkEntries))).ToArray();
        }

        /// <summary>
        /// Polls scan results until the given dock appears on the same interface. The pre-decrement
        /// makes the default 6 give 5 attempts 500 ms apart, and a retries value of 1 or less gives
        /// none. It returns the full result list, or an empty array if the dock never appears.
        /// </summary>
        private async Task<DockStation[]> GetScanResultsWithSpecificDock(DockStation dock, bool fullScan = true, int retries = 6)
        {
            _managerTracer.WriteDebugLog($"GetScanResultsWithSpecificDock - dock: {dock.Name}, fullScan = {fullScan}, retries = {retries}");
            DockStation foundDock = null;
            var res = new DockStation[0];
            while (foundDock == null && --retries > 0)
            {
                // fullScan goes through GetDockStatus, which adds device lists to the cached
                // results; without it only the cache is read, which is faster but has no devices.
                var devices = fullScan ? await GetDockStatus() : GetCachedScanResults();
                res = devices;
                // Both the dock id and the chosen interface id must match, so the same dock seen
                // through another adapter does not count.
                foundDock = res.FirstOrDefault(d => d.DockId.Equals(dock.DockId) &&
                    d.ChosenNetworkEntry.InterfaceId == dock.ChosenNetworkEntry.InterfaceId);
                if (foundDock != null)
                    break;
                _managerTracer.WriteErrorLog(
                    $"GetScanResultsWithSpecificDock - Failed to find dock <{dock.Name}> in the latest scan results. Tries left: <{retries}>");
                await Task.Delay(500);
            }

            if (foundDock == null)
            {
                _managerTracer.WriteErrorLog($"GetScanResultsWithSpecificDock - Failed to find dock <{dock.Name}> in the latest scan results. Returning empty list");
                return new DockStation[0];
            }
            _managerTracer.WriteErrorLog($"GetScanResultsWithSpecificDock - Dock <{dock.Name}> found in the latest scan results. Returning the list.");
            return res;
        }

        /// <summary>
        /// Runs the blocking GetDevices on the thread pool; GetDevices may change
        /// dock.ChosenNetworkEntry on the passed object.
        /// </summary>
        public async Task<UsbDevice[]> GetDevicesAsync(DockStation dock)
        {
            var t = new Task<UsbDevice[]>(() => GetDevices(dock));
            t.Start();
            return await t;
        }

        /// <summary>
        /// Does not start a scan; it re-reads the link manager's cached results and fills in
        /// devices and names.
        /// </summary>
        public async Task<DockStation[]> GetDockStatus()
        {
            return await UpdateScanResultsWithDevicesAndNames(_linkManager.GetCachedScanResults());
        }

        public async Task<DockStation[]> DiscoverDocksAsync()
        {
            return await DiscoverDocksAsync(doNotScanWhileAssociated: true);
        }

        /// <summary>
        /// Scans through the link manager, then adds devices and profile names to each found dock.
        /// </summary>
        public async Task<DockStation[]> DiscoverDocksAsync(bool doNotScanWhileAssociated)
        {
            var res = await _linkManager.ScanAsync(doNotScanWhileAssociated);

            return await UpdateScanResultsWithDevicesAndNames(res);
        }

        /// <summary>
        /// The link error is cast by numeric value into DockError, so the two enums must keep
        /// matching values.
        /// </summary>
        public async Task<DockResult> ConnectAsync(DockStation dock)
        {
            var networkEntry = Mapper.Map<LinkManager.NetworkEntry>(dock.ChosenNetworkEntry);
            var connectResult = await _linkManager.ConnectAsync(networkEntry);
            return new DockResult
            {
                Dock = dock,
                Result = (DockError)connectResult.Result
            };
        }

        /// <summary>
        /// Disconnects only the dock's chosen interface; UnDockAllAsync disconnects every connected
        /// entry instead.
        /// </summary>
        public async Task<bool> DisconnectAsync(DockStation dock)
        {
            return await _linkManager.DisconnectAsync(dock.ChosenNetworkEntry.InterfaceId);
        }

        /// <summary>
        /// A null device list means every device that is neither busy nor docked at call time.
        /// </summary>
        public async Task<DockResult> DockAllAsync(DockStation dock)
        {
            return await DockDevicesAsync(dock, null);
        }

        private NetworkAdapterInfo GetNetworkAdapterInfo(Guid interfaceId)
        {
            return GetNetworkAdaptersInfo(new[] { interfaceId }).FirstOrDefault();
        }

        public NetworkAdapterInfo GetNetworkAdapterInfo(DockStation dock)
        {
            return GetNetworkAdapterInfo(dock.ChosenNetworkEntry.InterfaceId);
        }

        /// <summary>
        /// The filter is passed to the link manager as is; GetNetworkAdapterInfo wraps one id and
        /// takes the first match or null.
        /// </summary>
        private IEnumerable<NetworkAdapterInfo> GetNetworkAdaptersInfo(IEnumerable<Guid> adapterIdsFilter = null)
        {
            return Mapper.Map<IEnumerable<NetworkAdapterInfo>>(_linkManager.GetNetworkAdaptersInfo(adapterIdsFilter));
        }

        /// <summary>
        /// Docks a list of devices, or with null every free device, on the dock's chosen interface.
        /// It checks the dock is seen and connected, resolves and pings the dock IP, finds the USB
        /// server, docks devices grouped by port, verifies each one, and finally re-reads device
        /// states to pick the result code.
        /// </summary>
        private async Task<DockResult> DockDevicesAsync(DockStation dock, UsbDevice[] usbDevicesToDock)
        {
            // Each device's status is checked at most twice, with a 1 s wait after a failed check.
            const int retryCount = 2;

            _managerTracer.WriteDebugLog($"DockDevicesAsync - dock: {dock.Name}, {(usbDevicesToDock == null ? "usbDevicesToDock: (null)" : "usbDevicesToDock.Length: " + usbDevicesToDock.Length)}");
            // Cached lookup only: up to 5 tries, 500 ms apart, which is about 2.5 s before
            // DockNotFound.
            var scanResults = await GetScanResultsWithSpecificDock(dock, fullScan: false);
            var foundDock = scanResults.FirstOrDefault(d => d.DockId.Equals(dock.DockId));
            if (foundDock == null)
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync failed with error DockNotFound");
                return new DockResult(DockError.DockNotFound) { Dock = dock };
            }
            // The entry is matched by the caller's chosen interface id, not by the found dock's
            // own chosen entry.
            var connectedEntry = foundDock.NetworkEntries.FirstOrDefault(e => e.InterfaceId.Equals(dock.ChosenNetworkEntry.InterfaceId));
            if (connectedEntry == null)
            {
                _managerTracer.WriteErrorLog("DockDevicesAsync failed with error NoNetworkEntriesAvailable");
                return new DockResult(DockError.NoNetworkEntriesAvailable) { Dock = foundDock };
            }

            if (!connectedEntry.IsConnected)
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync failed with error DockNotConnected");
                return new DockResult(DockError.DockNotConnected) { Dock = foundDock };
            }

            // Full IP check with 21 ping retries; a ping that outlives the 5 s wait still returns
            // an adapter, marked NoPing.
            var adapter = await GetAdapterIpInfoAsync(connectedEntry.InterfaceId, false, 21);

            if (adapter == null)
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync failed with error NoPing");
                return new DockResult(DockError.NoPing) { Dock = foundDock, InterfaceId = connectedEntry.InterfaceId };
            }

            if (adapter.NoPing)
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync - Ping timed out while trying to detect Dock IP, still trying to dock...");
            }

            if (usbDevicesToDock == null)
            {
                _managerTracer.WriteWarningLog("DockDevicesAsync - Updating USB devices before docking...");
                // update Devices states before docking
                foundDock.Devices = await GetDevicesAsync(foundDock);
                _managerTracer.WriteWarningLog("DockDevicesAsync - Updated USB devices before docking...");
            }
            // Explicit lists are docked as given, even if busy or already docked.
            var devices = usbDevicesToDock ?? foundDock.Devices.Where(d => !d.IsBusy && !d.IsDocked);

            // Every port name must hold a ':' because grouping below takes the text before it; a
            // device without one aborts the run with NoUsbServerFound.
            if (devices.Any(d => d.PortName == null || d.PortName.IndexOf(':') == -1))
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync - One of dock devices' port name is null or does not contain ':' chanracter. This most likely happened due to failure to get Silex server, returning NoUsbServerFound");
                return new DockResult(DockError.NoUsbServerFound) { Dock = foundDock, InterfaceId = connectedEntry.InterfaceId };
            }

            // The USB server is located at the dock IP resolved above, and a blank HostName counts
            // as not found.
            var server = _usbOverIpManager.GetServer(adapter.DockIp);
            if (server == null || string.IsNullOrWhiteSpace(server.HostName))
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync failed with error NoUsbServerFound");
                return new DockResult(DockError.NoUsbServerFound) { Dock = foundDock, InterfaceId = connectedEntry.InterfaceId };
            }
            _managerTracer.WriteDebugLog("DockDevicesAsync - Found USB Server: " + server.HostName);
            // Devices are sorted by name with UsbDeviceNameComparer, then by port name, and
            // grouped by the prefix before ':', so each group shares one physical port.
            var query = devices.OrderBy(d => d.DeviceName, new UsbDeviceNameComparer())
                .ThenBy(d => d.PortName)
                .GroupBy(d => d.PortName.Substring(0, d.PortName.IndexOf(':')));
            foreach (var port in query)
            {
                foreach (var device in port)
                {
                    _managerTracer.WriteDebugLog($"DockDevicesAsync - Connecting to device \"{device.DeviceName}\" at port \"{port.Key}\" <PortName={device.PortName}> <Status=0x{device.Status:x}> <UsbDeviceStatus={device.UsbDeviceStatus}>");
                    // The dock call's own result is only used when the server's device list gives
                    // no answer for this port name.
                    var res = await _usbOverIpManager.DockDeviceAsync(server, Mapper.Map<UsbOverIpManager.UsbDevice>(device));
                    var success = false;
                    // Check device status several times
                    var retries = retryCount;
                    do
                    {
                        // Success means the server lists a device with the same port name bound to
                        // a non-zero local IP.
                        var connectedDevices = _usbOverIpManager.GetDevices(server);
                        if (connectedDevices == null)
                        {
                            _managerTracer.WriteDebugLog($"DockDevicesAsync - Silex method SxuptpEnumDevices failed while checking device interface {device.DeviceName} connection result. Relying on the result of DockDeviceAsync(): {res.IsSuccessfull}");
                            success = res.IsSuccessfull;
                        }
                        else
                        {
                            var connectedDevice = connectedDevices.FirstOrDefault(d => d.PortName == device.PortName);
                            if (connectedDevice == null)
                            {
                                success = res.IsSuccessfull;
                                _managerTracer.WriteDebugLog($"DockDevicesAsync - Device interface {device.DeviceName} was not found in device status check after dock attempt. Relying on the result of DockDeviceAsync(): {res.IsSuccessfull}");
                            }
                            else
                            {
                                // Check LocalIp for not zeros
                                if (connectedDevice.LocalIp != null)
                                {
                                    var localIp = connectedDevice.LocalIp.GetAddressBytes();
                                    if (!localIp.All(b => b == 0))
                                    {
                                        success = true;
                                        _managerTracer.WriteDebugLog($"DockDevicesAsync - Device interface \"{device.DeviceName}\" at port \"{port.Key}\" docked successfully. <IP=={connectedDevice.LocalIp}> <PortName=={connectedDevice.PortName}> <Status=0x{connectedDevice.Status:x}> <UsbDeviceStatus={connectedDevice.UsbDeviceStatus}>");
                                        break;
                                    }
                                }
                                success = false;
                                _managerTracer.WriteDebugLog($"DockDevicesAsync - Device interface \"{device.DeviceName}\" at port \"{port.Key}\" failed to dock. <IP=={connectedDevice.LocalIp}> <PortName=={connectedDevice.PortName}> <Status=0x{connectedDevice.Status:x}> <UsbDeviceStatus={connectedDevice.UsbDeviceStatus}>");
                            }
                        }

                        if (!success)
                        {
                            // Waits only after a failed check, so with two checks a device that
                            // never binds costs about 2 s after its dock call.
                            await Task.Delay(1000);
                        }
                    }
                    while (!success && --retries > 0);
                    if (!success)
                    {
                        _managerTracer.WriteWarningLog("DockDevicesAsync - Docking to: " + device.DeviceName + " failed");
                        _managerTracer.WriteDebugLog("DockDevicesAsync - Trying to check if we are still L3 connected");
                        // A single-ping recheck tells a lost link apart from a device failure; a
                        // lost link aborts all remaining groups.
                        var lostLinkCheck = await GetAdapterIpInfoAsync(connectedEntry.InterfaceId, false);
                        if (lostLinkCheck == null)
                        {
                            _managerTracer.WriteWarningLog("DockDevicesAsync - Looks like Lost Link happened during docking. Stop docking to devices. Return DockError.DockingError.");
                            return new DockResult(DockError.DockingError) { Dock = foundDock, InterfaceId = connectedEntry.InterfaceId };
                        }

                        _managerTracer.WriteDebugLog($"DockDevicesAsync - Connecting to device \"{device.DeviceName}\" at port \"{port.Key}\" <PortName=={device.PortName}> failed. Stop docking to device \"{device.DeviceName}\".");
                        // With the link still up, this break skips the rest of this port group
                        // only; the next group is still tried.
                        break;
                    }
                }
            }
            _managerTracer.WriteDebugLog("DockDevicesAsync - Updating USB devices after docking...");
            // update Devices states after docking
            foundDock.Devices = await GetDevicesAsync(foundDock);
            _managerTracer.WriteDebugLog("DockDevicesAsync - Updated USB devices after docking...");

            bool successForAll;
            bool successForAny;
            // Explicit requests are judged by port name against refreshed devices. For null, every
            // device on the dock must be docked, so one busy device elsewhere makes the result
            // SomeDevicesFailedToDock or worse.
            if (usbDevicesToDock != null)
            {
                successForAll = usbDevicesToDock.All(d => foundDock.Devices.Any(d1 => d1.PortName.Equals(d.PortName) && d1.IsDocked));
                successForAny = usbDevicesToDock.Any(d => foundDock.Devices.Any(d1 => d1.PortName.Equals(d.PortName) && d1.IsDocked));
            }
            else
            {
                // With an empty device list, All is true and the result is Success.
                successForAll = foundDock.Devices.All(d => d.IsDocked);
                successForAny = foundDock.Devices.Any(d => d.IsDocked);
            }
            DockError dockingError;
            if (successForAll)
            {
                _managerTracer.WriteDebugLog("DockDevicesAsync - All dock devices have been docked");
                dockingError = DockError.Success;
            }
            else if (successForAny)
            {
                _managerTracer.WriteWarningLog("DockDevicesAsync - Some of the dock devices have been docked, some of them not");
                dockingError = DockError.SomeDevicesFailedToDock;
            }
            else
            {
                _managerTracer.WriteErrorLog("DockDevicesAsync - No devices have been docked successfully");
                // A total failure after a timed-out ping is reported as NoPing, because the dock
                // may not have been reachable.
                if (adapter.NoPing)
                {
                    _managerTracer.WriteErrorLog("DockDevicesAsync - Ping operation has timed out previously, so returning DockError.NoPing");
                    dockingError = DockError.NoPing;
                }
                else
                    dockingError = DockError.DockingError;
            }
            var dockResult = new DockResult
            {
                Result = dockingError,
                Dock = foundDock,
                InterfaceId = connectedEntry.InterfaceId
            };
            _managerTracer.WriteDebugLog("DockDevicesAsync return with error " + dockResult.Result);
            return dockResult;
        }

        public async Task<DockResult> DockToDeviceAsync(DockStation dock, UsbDevice device)
        {
            return await DockDevicesAsync(dock, new[] { device });
        }

        public async Task<DockResult> DockToDevicesAsync(DockStation dock, UsbDevice[] devices)
        {
            return await DockDevicesAsync(dock, devices);
        }

        private bool IsPairingNeeded(NetworkEntry entry)
        {
            // The link manager decides from the mapped network entry.
            return _linkManager.IsPairingNeeded(Mapper.Map<LinkManager.NetworkEntry>(entry));
        }

        private PairingResult BeginPairing(NetworkEntry entry, PairingMethods method)
        {
            return Mapper.Map<PairingResult>(_linkManager.BeginPairing(Mapper.Map<LinkManager.NetworkEntry>(entry), (LinkManager.PairingMethods)method));
        }

        public bool IsPairingNeeded(DockStation dock)
        {
            return IsPairingNeeded(dock.ChosenNetworkEntry);
        }

        public PairingResult BeginPairing(DockStation dock, PairingMethods method)
        {
            return BeginPairing(dock.ChosenNetworkEntry, method);
        }

        /// <summary>
        /// The pairing id comes from an earlier BeginPairing; the link error is cast by value into
        /// PairingError.
        /// </summary>
        public PairingError EndPairing(ulong pairingId, object data)
        {
            return (PairingError)_linkManager.EndPairing(pairingId, data);
        }

        /// <summary>
        /// Undocks every device docked here, then optionally disconnects Wi-Fi. While it runs, the
        /// dock's profiles are flagged as undocking and auto-dock is turned off. The finally block
        /// clears only the undocking flag. It returns the found dock only after the disconnect; all
        /// other paths return the input dock.
        /// </summary>
        public async Task<DockStation> UnDockAllAsync(DockStation dock, bool disconnetWiFi = true)
        {
            _managerTracer.WriteDebugLog("UnDockAllAsync - Begin");
            var updatedProfiles = new List<ProfileManager.Profile>();
            var updatedEndAutoDockProfiles = new List<ProfileManager.Profile>();
            try
            {
                // A full lookup is used so the found dock carries device lists to undock.
                var scanResults = await GetScanResultsWithSpecificDock(dock);
                var foundDockInfo = scanResults.FirstOrDefault(d => d.DockId.Equals(dock.DockId));
                if (foundDockInfo == null)
                {
                    _managerTracer.WriteWarningLog("UnDockAllAsync - Dock not found the latest scan results cache - End");
                    return dock;
                }

                var adapter = await GetAdapterIpInfoAsync(foundDockInfo.ChosenNetworkEntry.InterfaceId);
                // Cache mode, with no ping; a null adapter passes a null IP to GetServer.
                var server = _usbOverIpManager.GetServer(adapter?.DockIp);
                if (server != null)
                {
                    _managerTracer.WriteDebugLog("UnDockAllAsync - Found USB Server: " + server.HostName);
                    var profilesList = _profileManager.GetAll();
                    // Any profile already marked as undocking blocks this call, so two undock runs
                    // do not overlap on profiles.
                    if (profilesList != null && profilesList.Any(a => a.IsUnDocking))
                    {
                        _managerTracer.WriteErrorLog("UnDockAllAsync - Undocking operation is ongoing. Cancel undocking...");
                        return dock;
                    }
                    // Only profiles for this dock id are flagged and recorded so the finally block
                    // can reset them.
                    profilesList = profilesList.Where(a => a.DockId == foundDockInfo.DockId).ToList();
                    foreach (var p in profilesList)
                    {
                        _managerTracer.WriteDebugLog("UnDockAllAsync - Temporarily set IsUnDocking to true for profile: " + p.ProfileName);
                        _profileManager.UpdateProfileIsUnDocking(p, true);
                        updatedProfiles.Add(p);
                        // Auto-dock is turned off and is not restored in finally, so the dock is
                        // not re-docked automatically after the undock.
                        if (p.IsEnabledAutoDock)
                        {
                            _managerTracer.WriteDebugLog("UnDockAllAsync - Change dock automatically to false for profile: " + p.ProfileName);
                            _profileManager.UpdateProfileEnableAutoConnect(p, false);
                            updatedEndAutoDockProfiles.Add(p);
                        }
                    }
                    // Only devices docked by this machine and not busy elsewhere are released, in
                    // the same name and port order used for docking.
                    var query = foundDockInfo.Devices.Where(d => !d.IsBusy && d.IsDocked)
                        .OrderBy(d => d.DeviceName, new UsbDeviceNameComparer())
                        .ThenBy(d => d.PortName);
                    foreach (var device in query)
                    {
                        // Each undock result is ignored; a failed device does not stop the others.
                        var res = await _usbOverIpManager.UnDockDeviceAsync(server, Mapper.Map<UsbOverIpManager.UsbDevice>(device));
                    }
                }
                else
                {
                    _managerTracer.WriteDebugLog("UnDockAllAsync - Failed to detect USB Server");
                }

                // Skipping the disconnect leaves the wireless link up, which is needed when only
                // USB devices are released.
                if (!disconnetWiFi)
                {
                    _managerTracer.WriteDebugLog("UnDockAllAsync - Disconnect WiFi not requested - End");
                    return dock;
                }
                if (foundDockInfo.ChosenNetworkEntry == null || !foundDockInfo.ChosenNetworkEntry.IsConnected)
                {
                    _managerTracer.WriteDebugLog("UnDockAllAsync - ChosenNetworkEntry is null or not connected - End");
                    return dock;
                }

                _managerTracer.WriteDebugLog("UnDockAllAsync - Perform WLAN disconnect");
                // Every connected entry of the dock is disconnected, not only the chosen one.
                foreach (var entry in foundDockInfo.NetworkEntries.Where(e => e.IsConnected))
                {
                    await _linkManager.DisconnectAsync(entry.InterfaceId);
                }

                _managerTracer.WriteDebugLog("UnDockAllAsync - End");
                return foundDockInfo;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the input dock is returned; the finally block still
                // resets the undocking flags.
                _managerTracer.WriteErrorLog("UnDockAllAsync - Exception occured: " + ex);
                return dock;
            }
            finally
            {
                // Resets only IsUnDocking for profiles flagged above; an early return before
                // flagging leaves this list empty.
                if (updatedProfiles != null && updatedProfiles.Count > 0)
                {
                    foreach (var p in updatedProfiles)
                    {
                        _managerTracer.WriteDebugLog("UnDockAllAsync - Revert IsUndocking to false for profile: " + p.ProfileName);
                        _profileManager.UpdateProfileIsUnDocking(p, false);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the dock IP in cache mode and asks the server to release one device; it returns
        /// the device on success and null otherwise.
        /// </summary>
        public async Task<UsbDevice> UnDockFromDeviceAsync(DockStation dock, UsbDevice device)
        {
            var adapter = await GetAdapterIpInfoAsync(dock.ChosenNetworkEntry.InterfaceId);
            var res = await _usbOverIpManager.UnDockDeviceAsync(adapter, Mapper.Map<UsbOverIpManager.UsbDevice>(device));
            return res ? device : null;
        }

        public Profile[] GetAllDockProfiles()
        {
            try
            {
                var docks = _profileManager.GetAll();
                // Null or no profiles give an empty array instead of a mapping of null.
                if (docks == null || docks.Count < 1)
                    return new Profile[0];
                return Mapper.Map<List<Profile>>(docks).ToArray();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public Profile[] GetAllDockProfiles(DockStation dockStation)
        {
            // The dock is mapped to the profile manager's type, which chooses its profiles.
            return Mapper.Map<List<Profile>>(_profileManager.GetAll(Mapper.Map<ProfileManager.DockStation>(dockStation))).ToArray();
        }

        public Profile GetDockProfile(DockStation dockStation)
        {
            return Mapper.Map<Profile>(_profileManager.GetProfile(Mapper.Map<ProfileManager.DockStation>(dockStation)));
        }

        public Profile CreateDockProfile()
        {
            return Mapper.Map<Profile>(_profileManager.CreateProfile());
        }

        public Profile CreateDockProfile(Profile profile)
        {
            return Mapper.Map<Profile>(_profileManager.CreateProfile(Mapper.Map<ProfileManager.Profile>(profile)));
        }

        public Profile CreateDockProfile(DockStation dockStation)
        {
            return Mapper.Map<Profile>(_profileManager.CreateProfile(Mapper.Map<ProfileManager.DockStation>(dockStation)));
        }

        public Profile UpdateDockProfile(DockStation dockStation)
        {
            return Mapper.Map<Profile>(_profileManager.Update(Mapper.Map<ProfileManager.DockStation>(dockStation)));
        }

        public Profile UpdateDockProfile(Profile profile)
        {
            return Mapper.Map<Profile>(_profileManager.Update(Mapper.Map<ProfileManager.Profile>(profile)));
        }

        public void UpdateDockProfile(System.Collections.Generic.List<Profile> list)
        {
            _profileManager.Update(Mapper.Map<System.Collections.Generic.List<ProfileManager.Profile>>(list));
        }

        public void RemoveDockProfile(Profile profile)
        {
            _profileManager.Delete(Mapper.Map<ProfileManager.Profile>(profile));
        }


        /// <summary>
        /// Removes by id without mapping a profile.
        /// </summary>
        public void RemoveDockProfile(Guid id)
        {
            _profileManager.Delete(id);
        }

        public void UpdateDockProfileEnableAutoConnect(Profile profile, bool isEnabledAutoConnect)
        {
            _profileManager.UpdateProfileEnableAutoConnect(Mapper.Map<ProfileManager.Profile>(profile), isEnabledAutoConnect);
        }

        public void UpdateDockProfileEnableAutoConnect(DockStation dockStation, bool isEnabledAutoConnect)
        {
            _profileManager.UpdateConnectAutomatically(Mapper.Map<ProfileManager.DockStation>(dockStation), isEnabledAutoConnect);
        }

        public void UpdateDockProfileEnableHotPlug(Profile profile, bool isEnabledHotPlug)
        {
            _profileManager.UpdateProfileEnableHotPlug(Mapper.Map<ProfileManager.Profile>(profile), isEnabledHotPlug);
        }

        public void UpdateDockProfileEnableHotPlug(DockStation dockStation, bool isEnabledHotPlug)
        {
            _profileManager.UpdateHotPlug(Mapper.Map<ProfileManager.DockStation>(dockStation), isEnabledHotPlug);
        }

        public void UpdateDockProfileIsDocking(Profile profile, bool isDocking)
        {
            _profileManager.UpdateProfileIsDocking(Mapper.Map<ProfileManager.Profile>(profile), isDocking);
        }

        public void UpdateDockProfileIsDocking(DockStation dockStation, bool isDocking)
        {
            _profileManager.UpdateIsDocking(Mapper.Map<ProfileManager.DockStation>(dockStation), isDocking);
        }

        public void UpdateDockProfileIsUnDocking(Profile profile, bool isUnDocking)
        {
            _profileManager.UpdateProfileIsUnDocking(Mapper.Map<ProfileManager.Profile>(profile), isUnDocking);
        }

        public void UpdateDockProfileIsUnDocking(DockStation dockStation, bool isUnDocking)
        {
            _profileManager.UpdateIsUnDocking(Mapper.Map<ProfileManager.DockStation>(dockStation), isUnDocking);
        }

        /// <summary>
        /// Handlers are removed first so no forwarded event fires while the managers are being
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            _linkManager.L3Connected -= LinkManagerL3Connected;
            _linkManager.Disconnected -= LinkManagerDisconnected;
            _linkManager.Disconnecting -= LinkManagerDisconnecting;

            _linkManager.Dispose();
            _profileManager.Dispose();
            _usbOverIpManager.Dispose();
        }
    }
}
