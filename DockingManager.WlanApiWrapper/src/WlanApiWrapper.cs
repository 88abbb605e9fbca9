/*
 * Wraps one Native Wifi client handle, opened and registered for ACM and MSM notifications in the
 * constructor. Scans, connects and disconnects start from a caller, and each is finished by
 * OnNotification, which completes the TaskCompletionSource stored per interface GUID in _scans,
 * _connects or _disconnects. Callers race that source against Task.Delay, so a lost notification
 * ends in a timeout rather than a wait forever. The callback runs on a thread other than the
 * caller's, so every shared collection and _scanResults are read and written under _locker.
 * Adapter addresses come separately from GetAdaptersAddresses, and Dispose unregisters the
 * callback before closing the handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using DockingManager.WlanApiWrapper.EventArgs;
using DockingManager.WlanApiWrapper.PInvokes;

namespace DockingManager.WlanApiWrapper
{
    /// <summary>
    /// Scans, pairs (WLAN profiles), connects and disconnects through the Native Wifi API,
    /// and reads the adapters' addresses through IP Helper.
    /// </summary>
    public class WlanApiWrapper : IDisposable
    {
        private const uint ClientVersion = 2;
        /// <summary>
        /// Source flags: the constructor ORs ACM and MSM to receive both kinds of notification, and
        /// Dispose registers None to stop them.
        /// </summary>
        private const uint NotificationSourceNone = 0x00;
        private const uint NotificationSourceAcm = 0x08;
        private const uint NotificationSourceMsm = 0x10;
        private const uint AcmScanComplete = 7;
        private const uint AcmScanFail = 8;
        private const uint AcmConnectionComplete = 10;
        private const uint AcmConnectionAttemptFail = 11;
        private const uint AcmDisconnecting = 20;
        private const uint AcmDisconnected = 21;
        private const uint MsmAuthenticating = 3;
        private const uint MsmRoamingStart = 5;
        private const uint ReasonSuccess = 0;
        private const uint ReasonMsmSecCancelled = 0x48011;
        private const uint ReasonPskMismatchSuspected = 0x48014;
        private const uint ConnectionModeProfile = 0;
        private const ushort CapabilityPrivacy = 0x10;
        private const uint Dot11PhyTypeDmg = 9;
        /// <summary>
        /// Upper bound on each interface's wait for its scan notification; the interfaces are
        /// awaited together, so the whole scan waits about this long at most.
        /// </summary>
        private const int ScanTimeoutMs = 4000;

        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler<DisconnectedEventArgs> Disconnecting;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<RoamingStartEventArgs> RoamingStart;

        /// <summary>
        /// Guards every collection below and _scanResults, which callers and the notification
        /// thread share.
        /// </summary>
        private readonly object _locker = new object();
        private readonly IntPtr _handle;
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code keeps a pointer to it;
        /// otherwise the garbage collector could free it and the next notification would call into
        /// freed memory.
        /// </summary>
        private readonly WlanNotificationCallback _notificationCallback;
        /// <summary>
        /// At most one pending scan per interface; a newer ScanAsync overwrites the older source.
        /// </summary>
        private readonly Dictionary<Guid, TaskCompletionSource<bool>> _scans = new Dictionary<Guid, TaskCompletionSource<bool>>();
        private readonly Dictionary<Guid, TaskCompletionSource<ConnectResult>> _connects = new Dictionary<Guid, TaskCompletionSource<ConnectResult>>();
        private readonly Dictionary<Guid, TaskCompletionSource<bool>> _disconnects = new Dictionary<Guid, TaskCompletionSource<bool>>();
        /// <summary>
        /// Interfaces that sent MSM authenticating since their ConnectAsync began; GetConnectResult
        /// uses this to tell two kinds of failure apart.
        /// </summary>
        private readonly HashSet<Guid> _authenticating = new HashSet<Guid>();
        /// <summary>
        /// Interfaces being disconnected by DisconnectAsync, so the disconnect events report
        /// isLocal as true.
        /// </summary>
        private readonly HashSet<Guid> _localDisconnects = new HashSet<Guid>();
        /// <summary>
        /// The entry found at a successful connect; FindEntry prefers it over scan results.
        /// </summary>
        private readonly Dictionary<Guid, NetworkEntry> _connectedEntries = new Dictionary<Guid, NetworkEntry>();
        private NetworkEntry[] _scanResults = new NetworkEntry[0];

        public WlanApiWrapper()
        {
            uint negotiatedVersion;
            // Check turns any nonzero status into a Win32Exception, so a failed open stops
            // construction; the negotiated version is not used.
            Check(WlanApi.WlanOpenHandle(ClientVersion, IntPtr.Zero, out negotiatedVersion, out _handle), "WlanOpenHandle");
            // Must be set before registering, so the field holds the exact delegate that native
            // code receives.
            _notificationCallback = OnNotification;
            uint previousSource;
            Check(WlanApi.WlanRegisterNotification(_handle, NotificationSourceAcm | NotificationSourceMsm, false,
                _notificationCallback, IntPtr.Zero, IntPtr.Zero, out previousSource), "WlanRegisterNotification");
        }

        public async Task<NetworkEntry[]> ScanAsync(bool doNotScanWhileAssociated)
        {
            var interfaces = GetInterfaces();
            var scans = new List<Task>();
            foreach (var wlanInterface in interfaces)
            {
                // Skipped interfaces are not rescanned, but GetBssEntries below still reads their
                // cached BSS lists, so they still appear in the results.
                if (doNotScanWhileAssociated && wlanInterface.isState == WLAN_INTERFACE_STATE.Connected)
                {
                    continue;
                }
                var interfaceId = wlanInterface.InterfaceGuid;
                // Continuations run asynchronously, so TrySetResult, which the callback calls
                // while holding _locker, does not run the awaiting code on the notification thread
                // inside the lock.
                var scan = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (_locker)
                {
                    // Stored before WlanScan so that a completion arriving at once still finds its
                    // source.
                    _scans[interfaceId] = scan;
                }
                // When WlanScan fails nothing is awaited for this interface, and its source stays
                // in _scans until a later notification or scan replaces it.
                if (WlanApi.WlanScan(_handle, ref interfaceId, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) == 0)
                {
                    // The bool result (complete or failed) is not examined; either outcome, or the
                    // timeout, just ends the wait.
                    scans.Add(Task.WhenAny(scan.Task, Task.Delay(ScanTimeoutMs)));
                }
            }
            await Task.WhenAll(scans);

            // The cache is replaced as a whole array rather than mutated, so readers holding the
            // old array still see a consistent set.
            var entries = interfaces.SelectMany(GetBssEntries).ToArray();
            lock (_locker)
            {
                _scanResults = entries;
            }
            return entries;
        }

        /// <summary>
        /// Returns the cached array itself, updating IsConnected in place on its entries. It
        /// queries the current connection only once per interface, not once per entry.
        /// </summary>
        public NetworkEntry[] GetCachedScanResults()
        {
            NetworkEntry[] entries;
            lock (_locker)
            {
                entries = _scanResults;
            }
            foreach (var group in entries.GroupBy(e => e.InterfaceId))
            {
                var connectedBssid = GetConnectedBssid(group.Key);
                foreach (var entry in group)
                {
                    entry.IsConnected = connectedBssid != null && connectedBssid.Equals(entry.Address, StringComparison.OrdinalIgnoreCase);
                }
            }
            return entries;
        }

        /// <summary>
        /// True only when a profile of that name exists and its openness matches isSecured. For
        /// example, a profile containing open authentication gives isOpen true; asked with
        /// isSecured false it returns true, asked with true it returns false. Any other
        /// authentication counts as secured.
        /// </summary>
        public bool IsProfileExists(string name, Guid interfaceId, bool isSecured)
        {
            IntPtr xmlPtr;
            if (WlanApi.WlanGetProfile(_handle, ref interfaceId, name, IntPtr.Zero, out xmlPtr, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                return false;
            }
            var xml = Marshal.PtrToStringUni(xmlPtr);
            // The XML is copied to a managed string first, because the native buffer must be
            // released with WlanFreeMemory.
            WlanApi.WlanFreeMemory(xmlPtr);
            var isOpen = xml.IndexOf("<authentication>open</authentication>", StringComparison.OrdinalIgnoreCase) >= 0;
            return isOpen != isSecured;
        }

        public bool CreateProfile(NetworkEntry entry)
        {
            // Escaping keeps names containing & or < valid inside the XML. The same name serves as
            // profile name and SSID, so DeleteProfile and ConnectAsync locate the profile by
            // entry.Name.
            var name = SecurityElement.Escape(entry.Name);
            // Secured networks always get WPA2-PSK with AES and a plain-text passphrase (protected
            // false); a null passphrase gives empty keyMaterial.
            var security = entry.IsSecured
                ? "<authEncryption><authentication>WPA2PSK</authentication><encryption>AES</encryption><useOneX>false</useOneX></authEncryption>" +
                  "<sharedKey><keyType>passPhrase</keyType><protected>false</protected><keyMaterial>" +
                  SecurityElement.Escape(entry.Passphrase ?? string.Empty) + "</keyMaterial></sharedKey>"
                : "<authEncryption><authentication>open</authentication><encryption>none</encryption><useOneX>false</useOneX></authEncryption>";
            var xml = "<?xml version=\"1.0\"?><WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                      "<name>" + name + "</name><SSIDConfig><SSID><name>" + name + "</name></SSID></SSIDConfig>" +
                      "<connectionType>ESS</connectionType><connectionMode>manual</connectionMode>" +
                      "<MSM><security>" + security + "</security></MSM></WLANProfile>";
            var interfaceId = entry.InterfaceId;
            uint reasonCode;
            // Overwrite is true, so an existing profile of the same name is replaced. The reason
            // code is discarded, and any failure is reported only as false.
            return WlanApi.WlanSetProfile(_handle, ref interfaceId, 0, xml, null, true, IntPtr.Zero, out reasonCode) == 0;
        }

        public bool DeleteProfile(NetworkEntry entry)
        {
            var interfaceId = entry.InterfaceId;
            return WlanApi.WlanDeleteProfile(_handle, ref interfaceId, entry.Name, IntPtr.Zero) == 0;
        }

        /// <summary>
        /// Returns Failure when WlanConnect fails or no ACM connection notification arrives within
        /// timeoutMs; otherwise it returns the result mapped by GetConnectResult from the
        /// notification's reason code.
        /// </summary>
        public async Task<ConnectResult> ConnectAsync(NetworkEntry entry, int timeoutMs)
        {
            var interfaceId = entry.InterfaceId;
            var connect = new TaskCompletionSource<ConnectResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_locker)
            {
                _connects[interfaceId] = connect;
                // Clears a flag left by an earlier attempt, so only authentication reported during
                // this attempt affects the result.
                _authenticating.Remove(interfaceId);
            }
            // Profile mode connects by profile name, which assumes a profile named entry.Name
            // exists, as CreateProfile makes.
            var parameters = new WLAN_CONNECTION_PARAMETERS
            {
                wlanConnectionMode = ConnectionModeProfile,
                strProfile = entry.Name,
                dot11BssType = Dot11BssType.Dot11BssTypeInfrastructure
            };
            var result = ConnectResult.Failure;
            if (WlanApi.WlanConnect(_handle, ref interfaceId, ref parameters, IntPtr.Zero) == 0 &&
                await Task.WhenAny(connect.Task, Task.Delay(timeoutMs)) == connect.Task)
            {
                // Result cannot block here, because WhenAny has already shown that the task
                // completed.
                result = connect.Task.Result;
            }
            lock (_locker)
            {
                // Removed even after a timeout. A late success notification then finds no source,
                // but it still records the entry and raises Connected.
                _connects.Remove(interfaceId);
            }
            return result;
        }

        /// <summary>
        /// True at once when no connection is reported. Otherwise it is true only if WlanDisconnect
        /// succeeds and the Disconnected notification, not Disconnecting, arrives within timeoutMs.
        /// </summary>
        public async Task<bool> DisconnectAsync(Guid interfaceId, int timeoutMs)
        {
            if (GetConnectedBssid(interfaceId) == null)
            {
                return true;
            }
            var disconnect = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_locker)
            {
                _disconnects[interfaceId] = disconnect;
                _localDisconnects.Add(interfaceId);
            }
            var result = WlanApi.WlanDisconnect(_handle, ref interfaceId, IntPtr.Zero) == 0 &&
                         await Task.WhenAny(disconnect.Task, Task.Delay(timeoutMs)) == disconnect.Task;
            lock (_locker)
            {
                _disconnects.Remove(interfaceId);
                _localDisconnects.Remove(interfaceId);
            }
            return result;
        }

        /// <summary>
        /// Lists IPv4 data for adapters whose names parse as GUIDs, limited to filter unless it is
        /// null. This uses the usual two-call pattern: the first call, with no buffer, must report
        /// ERROR_BUFFER_OVERFLOW and fill in size. Any other status gives an empty list.
        /// </summary>
        public IEnumerable<NetworkAdapterInfo> GetNetworkAdaptersInfo(IEnumerable<Guid> filter)
        {
            var ids = filter == null ? null : new HashSet<Guid>(filter);
            var result = new List<NetworkAdapterInfo>();
            uint size = 0;
            if (IpHelperApi.GetAdaptersAddresses(FAMILY.AF_INET, FLAGS.GAA_FLAG_INCLUDE_GATEWAYS, IntPtr.Zero, IntPtr.Zero, ref size) != ERROR.ERROR_BUFFER_OVERFLOW)
            {
                return result;
            }
            var buffer = Marshal.AllocHGlobal((int)size);
            try
            {
                // A failure on the second call also gives an empty list; the finally block still
                // frees the buffer.
                if (IpHelperApi.GetAdaptersAddresses(FAMILY.AF_INET, FLAGS.GAA_FLAG_INCLUDE_GATEWAYS, IntPtr.Zero, buffer, ref size) != ERROR.ERROR_SUCCESS)
                {
                    return result;
                }
                for (var next = buffer; next != IntPtr.Zero;)
                {
                    var adapter = (IP_ADAPTER_ADDRESSES)Marshal.PtrToStructure(next, typeof(IP_ADAPTER_ADDRESSES));
                    // Advanced before the skip check, so the continue below still moves on to the
                    // next adapter.
                    next = adapter.Next;
                    Guid id;
                    if (!Guid.TryParse(adapter.AdapterName, out id) || (ids != null && !ids.Contains(id)))
                    {
                        continue;
                    }
                    result.Add(new NetworkAdapterInfo
                    {
                        Id = id,
                        Index = adapter.IfIndex.Index,
                        Description = adapter.Description,
                        FriendlyName = adapter.FriendlyName,
                        ReceiveLinkSpeed = adapter.ReceiveLinkSpeed,
                        TransmitLinkSpeed = adapter.TransmitLinkSpeed,
                        Metric = adapter.Ipv4Metric,
                        Address = GetFirstAddress<IP_ADAPTER_UNICAST_ADDRESS>(adapter.FirstUnicastAddress, u => u.Next, u => u.Address),
                        Gateway = GetFirstAddress<IP_ADAPTER_GATEWAY_ADDRESS>(adapter.FirstGatewayAddress, g => g.Next, g => g.Address),
                        Is11Ad = IsConnectedOver11Ad(id),
                        NetworkInterfaceType = (NetworkInterfaceType)adapter.IfType
                    });
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }

        public void Dispose()
        {
            uint previousSource;
            // Unregistering before closing stops further callbacks. Neither result is checked, so
            // Dispose does not throw.
            WlanApi.WlanRegisterNotification(_handle, NotificationSourceNone, false, null, IntPtr.Zero, IntPtr.Zero, out previousSource);
            WlanApi.WlanCloseHandle(_handle, IntPtr.Zero);
        }

        /// <summary>
        /// Maps a nonzero Win32 status to an exception that carries that code and the function
        /// name.
        /// </summary>
        private static void Check(uint error, string function)
        {
            if (error != 0)
            {
                throw new Win32Exception((int)error, function + " failed");
            }
        }

        /// <summary>
        /// Reads a WLAN_INTERFACE_INFO_LIST: the item count sits at offset 0 and the array starts
        /// at offset 8. Each item is copied out before the list is freed. A failed enumeration
        /// gives an empty list, so ScanAsync then returns no entries.
        /// </summary>
        private List<WLAN_INTERFACE_INFO> GetInterfaces()
        {
            var interfaces = new List<WLAN_INTERFACE_INFO>();
            IntPtr list;
            if (WlanApi.WlanEnumInterfaces(_handle, IntPtr.Zero, out list) != 0)
            {
                return interfaces;
            }
            var count = Marshal.ReadInt32(list);
            var size = Marshal.SizeOf(typeof(WLAN_INTERFACE_INFO));
            for (var i = 0; i < count; i++)
            {
                interfaces.Add((WLAN_INTERFACE_INFO)Marshal.PtrToStructure(list + 8 + i * size, typeof(WLAN_INTERFACE_INFO)));
            }
            WlanApi.WlanFreeMemory(list);
            return interfaces;
        }

        /// <summary>
        /// Builds one NetworkEntry per BSS the driver lists for the interface. A failed query gives
        /// an empty list.
        /// </summary>
        private IEnumerable<NetworkEntry> GetBssEntries(WLAN_INTERFACE_INFO wlanInterface)
        {
            var entries = new List<NetworkEntry>();
            var interfaceId = wlanInterface.InterfaceGuid;
            IntPtr list;
            if (WlanApi.WlanGetNetworkBssList(_handle, ref interfaceId, IntPtr.Zero, Dot11BssType.Dot11BssTypeAny, false, IntPtr.Zero, out list) != 0)
            {
                return entries;
            }
            var connectedBssid = GetConnectedBssid(interfaceId);
            // In WLAN_BSS_LIST the count follows the total size, so it is read at offset 4, unlike
            // GetInterfaces; the entries start at offset 8.
            var count = Marshal.ReadInt32(list, 4);
            var size = Marshal.SizeOf(typeof(WLAN_BSS_ENTRY));
            for (var i = 0; i < count; i++)
            {
                var entryPtr = list + 8 + i * size;
                var bss = (WLAN_BSS_ENTRY)Marshal.PtrToStructure(entryPtr, typeof(WLAN_BSS_ENTRY));
                var ies = new byte[bss.ulIeSize];
                // ulIeOffset is relative to the start of this entry, so the information elements
                // are copied from entryPtr, not from the list.
                Marshal.Copy(entryPtr + (int)bss.ulIeOffset, ies, 0, ies.Length);
                // The center frequency is in kHz. For example, 2437000 becomes 2437 MHz, which
                // GetChannel maps to channel 6.
                var frequency = (int)(bss.ulChCenterFrequency / 1000);
                var entry = new NetworkEntry
                {
                    Name = GetSsid(bss.dot11Ssid),
                    Address = FormatBssid(bss.dot11Bssid),
                    IesData = ies,
                    IsSecured = (bss.usCapabilityInformation & CapabilityPrivacy) != 0,
                    Frequency = frequency,
                    Channel = GetChannel(frequency),
                    SignalLevel = bss.uLinkQuality,
                    LinkSpeed = bss.wlanRateSet.usRateSet.Take((int)bss.wlanRateSet.uRateSetLength / 2)
                        .Select(rate => (rate & 0x7FFF) / 2).DefaultIfEmpty(0).Max(),
                    InterfaceId = interfaceId,
                    AdapterName = wlanInterface.strInterfaceDescription,
                    Is11ad = frequency >= 57000
                };
                entry.IsConnected = connectedBssid != null && connectedBssid.Equals(entry.Address, StringComparison.OrdinalIgnoreCase);
                // Makes one profile query per BSS.
                entry.IsPaired = IsProfileExists(entry.Name, interfaceId, entry.IsSecured);
                entries.Add(entry);
            }
            WlanApi.WlanFreeMemory(list);
            return entries;
        }

        /// <summary>
        /// For example, 58320 MHz gives (58320-56160)/2160 = 1, 5180 gives 36, 2412 gives 1, and
        /// 2484 is special-cased to 14 because it lies off the 5 MHz grid.
        /// </summary>
        private static int GetChannel(int frequency)
        {
            if (frequency >= 57000)
            {
                return (frequency - 56160) / 2160;
            }
            if (frequency >= 5000)
            {
                return (frequency - 5000) / 5;
            }
            return frequency == 2484 ? 14 : (frequency - 2407) / 5;
        }

        private static string GetSsid(DOT11_SSID ssid)
        {
            // The length is capped at 32, the maximum size of an SSID. The bytes are decoded as
            // UTF-8, and FindEntry compares SSIDs by this string.
            return Encoding.UTF8.GetString(ssid.ucSSID, 0, (int)Math.Min(ssid.uSSIDLength, 32));
        }

        private static string FormatBssid(byte[] bssid)
        {
            // Lower-case, colon-separated hex, such as 00:11:22:aa:bb:cc; comparisons with it
            // elsewhere ignore case.
            return string.Join(":", bssid.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Null when the query fails or the interface is not in the Connected state; the native
        /// buffer is freed after copying.
        /// </summary>
        private WLAN_CONNECTION_ATTRIBUTES? GetConnection(Guid interfaceId)
        {
            uint dataSize;
            IntPtr data;
            if (WlanApi.WlanQueryInterface(_handle, ref interfaceId, WLAN_INTF_OPCODE.CurrentConnection, IntPtr.Zero, out dataSize, out data, IntPtr.Zero) != 0)
            {
                return null;
            }
            var connection = (WLAN_CONNECTION_ATTRIBUTES)Marshal.PtrToStructure(data, typeof(WLAN_CONNECTION_ATTRIBUTES));
            WlanApi.WlanFreeMemory(data);
            if (connection.isState != WLAN_INTERFACE_STATE.Connected)
            {
                return null;
            }
            return connection;
        }

        private string GetConnectedBssid(Guid interfaceId)
        {
            var connection = GetConnection(interfaceId);
            return connection.HasValue ? FormatBssid(connection.Value.wlanAssociationAttributes.dot11Bssid) : null;
        }

        private bool IsConnectedOver11Ad(Guid interfaceId)
        {
            var connection = GetConnection(interfaceId);
            return connection.HasValue && (uint)connection.Value.wlanAssociationAttributes.dot11PhyType == Dot11PhyTypeDmg;
        }

        /// <summary>
        /// For AF_INET, sa_data holds the port in its first two bytes and then the four address
        /// bytes, hence Skip(2).Take(4). A null pointer or any other family gives null.
        /// </summary>
        private static IPAddress GetSocketAddress(SOCKET_ADDRESS address)
        {
            if (address.lpSockAddr == IntPtr.Zero)
            {
                return null;
            }
            var sockAddr = (SOCKADDR)Marshal.PtrToStructure(address.lpSockAddr, typeof(SOCKADDR));
            if (sockAddr.sa_family != (ushort)FAMILY.AF_INET)
            {
                return null;
            }
            return new IPAddress(sockAddr.sa_data.Skip(2).Take(4).ToArray());
        }

        /// <summary>
        /// The first IPv4 address of an IP Helper address list (unicast or gateway nodes).
        /// </summary>
        private static IPAddress GetFirstAddress<T>(IntPtr first, Func<T, IntPtr> next, Func<T, SOCKET_ADDRESS> address)
        {
            // Walks the native list until a node yields an IPv4 address; an empty list or one with
            // no IPv4 address gives null.
            for (var node = first; node != IntPtr.Zero;)
            {
                var item = (T)Marshal.PtrToStructure(node, typeof(T));
                var ipAddress = GetSocketAddress(address(item));
                if (ipAddress != null)
                {
                    return ipAddress;
                }
                node = next(item);
            }
            return null;
        }

        /// <summary>
        /// Prefers the entry recorded at connect if its SSID still matches. Otherwise it takes the
        /// first scan result with this interface and SSID, so among several BSSs sharing an SSID,
        /// scan order decides. It gives null when neither matches.
        /// </summary>
        private NetworkEntry FindEntry(Guid interfaceId, string ssid)
        {
            lock (_locker)
            {
                NetworkEntry entry;
                if (_connectedEntries.TryGetValue(interfaceId, out entry) && entry.Name == ssid)
                {
                    return entry;
                }
                return _scanResults.FirstOrDefault(e => e.InterfaceId == interfaceId && e.Name == ssid);
            }
        }

        /// <summary>
        /// Reason codes other than the three named ones give Failure if MSM reported authenticating
        /// during this attempt, and FailureWithNoAuthenticatingState otherwise.
        /// </summary>
        private ConnectResult GetConnectResult(Guid interfaceId, uint reasonCode)
        {
            switch (reasonCode)
            {
                case ReasonSuccess:
                    return ConnectResult.Success;
                case ReasonPskMismatchSuspected:
                    return ConnectResult.InvalidConnectionKey;
                case ReasonMsmSecCancelled:
                    return ConnectResult.Cancelled;
            }
            lock (_locker)
            {
                return _authenticating.Contains(interfaceId) ? ConnectResult.Failure : ConnectResult.FailureWithNoAuthenticatingState;
            }
        }

        /// <summary>
        /// MSM notifications only flag authentication or raise RoamingStart. ACM notifications
        /// finish pending operations and raise events, which are always invoked outside _locker on
        /// the notification thread.
        /// </summary>
        private void OnNotification(IntPtr notificationData, IntPtr context)
        {
            var notification = (WLAN_NOTIFICATION_DATA)Marshal.PtrToStructure(notificationData, typeof(WLAN_NOTIFICATION_DATA));
            var interfaceId = notification.InterfaceGuid;
            if (notification.NotificationSource == NotificationSourceMsm)
            {
                if (notification.NotificationCode == MsmAuthenticating)
                {
                    lock (_locker)
                    {
                        _authenticating.Add(interfaceId);
                    }
                }
                else if (notification.NotificationCode == MsmRoamingStart)
                {
                    RoamingStart?.Invoke(this, new RoamingStartEventArgs(interfaceId));
                }
                return;
            }
            if (notification.NotificationSource != NotificationSourceAcm)
            {
                return;
            }

            TaskCompletionSource<bool> pending;
            switch (notification.NotificationCode)
            {
                case AcmScanComplete:
                case AcmScanFail:
                    lock (_locker)
                    {
                        if (_scans.TryGetValue(interfaceId, out pending))
                        {
                            _scans.Remove(interfaceId);
                            pending.TrySetResult(notification.NotificationCode == AcmScanComplete);
                        }
                    }
                    break;

                case AcmConnectionComplete:
                case AcmConnectionAttemptFail:
                {
                    // The reason code decides the result, not the notification code, so a
                    // completion that carries a nonzero reason still counts as a failure.
                    var connection = ReadConnectionData(notification);
                    var result = GetConnectResult(interfaceId, connection.wlanReasonCode);
                    TaskCompletionSource<ConnectResult> connect;
                    NetworkEntry entry = null;
                    lock (_locker)
                    {
                        _connects.TryGetValue(interfaceId, out connect);
                    }
                    if (result == ConnectResult.Success)
                    {
                        // The entry is null when the SSID is in neither the connect record nor the
                        // scan results. Null is then stored, Connected is not raised, and the
                        // pending connect still completes with Success.
                        entry = FindEntry(interfaceId, GetSsid(connection.dot11Ssid));
                        lock (_locker)
                        {
                            _connectedEntries[interfaceId] = entry;
                        }
                    }
                    connect?.TrySetResult(result);
                    if (entry != null)
                    {
                        Connected?.Invoke(this, new ConnectedEventArgs(entry));
                    }
                    break;
                }

                case AcmDisconnecting:
                case AcmDisconnected:
                {
                    var connection = ReadConnectionData(notification);
                    // Looked up before _connectedEntries is cleared below, so the entry recorded
                    // at connect is still found.
                    var entry = FindEntry(interfaceId, GetSsid(connection.dot11Ssid));
                    bool isLocal;
                    lock (_locker)
                    {
                        isLocal = _localDisconnects.Contains(interfaceId);
                    }
                    var args = new DisconnectedEventArgs(interfaceId, entry, isLocal);
                    // Disconnecting only raises its event; the pending disconnect and the stored
                    // entry wait for Disconnected.
                    if (notification.NotificationCode == AcmDisconnecting)
                    {
                        Disconnecting?.Invoke(this, args);
                        break;
                    }
                    lock (_locker)
                    {
                        _connectedEntries.Remove(interfaceId);
                        if (_disconnects.TryGetValue(interfaceId, out pending))
                        {
                            // Left in the dictionary; DisconnectAsync removes it after its wait.
                            pending.TrySetResult(true);
                        }
                    }
                    Disconnected?.Invoke(this, args);
                    break;
                }
            }
        }

        /// <summary>
        /// For these ACM codes, pData points to a WLAN_CONNECTION_NOTIFICATION_DATA, the source of
        /// the reason code and SSID.
        /// </summary>
        private static WLAN_CONNECTION_NOTIFICATION_DATA ReadConnectionData(WLAN_NOTIFICATION_DATA notification)
        {
            return (WLAN_CONNECTION_NOTIFICATION_DATA)Marshal.PtrToStructure(notification.pData, typeof(WLAN_CONNECTION_NOTIFICATION_DATA));
        }
    }
}
