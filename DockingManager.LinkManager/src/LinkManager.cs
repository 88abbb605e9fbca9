using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DockingManager.LinkManager.EventArgs;
using DockingManager.WlanApiWrapper;

namespace DockingManager.LinkManager
{
    using AutoMapper;

    /// <summary>
    /// Turns wlan scan results into dock stations grouped by dock id, and drives connecting,
    /// disconnecting and pairing through the wrapper. It owns the wrapper and disposes it.
    /// </summary>
    public class LinkManager : IDisposable
    {
        // events
        public event EventHandler<NetworkEntry> L3Connected;
        public event EventHandler<RoamingStartEventArgs> RoamingStart;
        public event EventHandler<DisconnectedEventArgs> Disconnecting;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        static LinkManager()
        {
            // Every Mapper.Map call below needs these maps. The static constructor runs before the
            // first instance exists, so they are in place before any wrapper event arrives.
            Mapper.CreateMap<DockingManager.WlanApiWrapper.NetworkEntry, NetworkEntry>();
            Mapper.CreateMap<NetworkEntry, DockingManager.WlanApiWrapper.NetworkEntry>();
            Mapper.CreateMap<DockingManager.WlanApiWrapper.NetworkAdapterInfo, NetworkAdapterInfo>();
            Mapper.CreateMap<DockingManager.WlanApiWrapper.EventArgs.RoamingStartEventArgs, DockingManager.LinkManager.EventArgs.RoamingStartEventArgs>();
        }

        // members
        private readonly Dictionary<ulong, NetworkEntry> _pairings = new Dictionary<ulong, NetworkEntry>();
        private readonly Tracer _managerTracer = new Tracer("LinkManager");
        private readonly WlanApiWrapper.WlanApiWrapper _wlanManager = new WlanApiWrapper.WlanApiWrapper();

        /// <summary>
        /// Wrapper events may fire before anyone subscribes here; each handler then does nothing.
        /// </summary>
        public LinkManager()
        {
            // subscribe to wlanManager capabilities

            _wlanManager.Connected += this.WlanManagerConnected;
            _wlanManager.RoamingStart += this.WlanManagerRoamingStart;
            _wlanManager.Disconnected += this.WlanManagerDisconnected;
            _wlanManager.Disconnecting += this.WlanManagerDisconnecting;
        }

        private void WlanManagerRoamingStart(object sender, WlanApiWrapper.EventArgs.RoamingStartEventArgs e)
        {
            // The delegate is copied first so that a subscriber leaving between the null check and
            // the call cannot cause a null invocation.
            var eventCopy = this.RoamingStart;
            if (eventCopy != null)
            {
                eventCopy(this, Mapper.Map<DockingManager.LinkManager.EventArgs.RoamingStartEventArgs>(e));
            }
        }

        private void WlanManagerDisconnected(object sender, WlanApiWrapper.EventArgs.DisconnectedEventArgs e)
        {
            var eventCopy = this.Disconnected;
            if (eventCopy != null)
            {
                // The remote BSS is parsed for a dock element again. If it has none, or parsing
                // fails, no station is built and the event is not raised, so Disconnected fires
                // only for docks.
                var dock = GetDockStationsFromNetworkEntries(new[] { e.RemoteBss }).FirstOrDefault();
                if (dock == null)
                {
                    return;
                }

                eventCopy(this, new DisconnectedEventArgs(e.InterfaceId, dock, e.IsLocal));
            }
        }

        private void WlanManagerDisconnecting(object sender, WlanApiWrapper.EventArgs.DisconnectedEventArgs e)
        {
            var eventCopy = this.Disconnecting;
            if (eventCopy != null)
            {
                // Same rule as Disconnected: networks without a dock element raise nothing.
                var dock = GetDockStationsFromNetworkEntries(new[] { e.RemoteBss }).FirstOrDefault();
                if (dock == null)
                {
                    return;
                }

                eventCopy(this, new DisconnectedEventArgs(e.InterfaceId, dock, e.IsLocal));
            }
        }

        private void WlanManagerConnected(object sender, WlanApiWrapper.EventArgs.ConnectedEventArgs e)
        {
            var eventCopy = this.L3Connected;
            if (eventCopy != null)
            {
                // Unlike scan results, this entry is not passed through GetDockIe, so its dock
                // parameters are not parsed from the IEs here.
                var entry = Mapper.Map<NetworkEntry>(e.RemoteBss);
                // The handler runs on the thread pool so the wrapper's callback is not held up. A
                // handler exception is only logged and never reaches the wrapper.
                Task.Run(() => eventCopy(this, entry)).ContinueWith(t => _managerTracer.WriteErrorLog("L3Connected handler failed: " + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// A task representing asynchronous operation that returns all dock stations
        /// found during the asynchronous scan.
        /// </summary>
        /// <param name="doNotScanWhileAssociated">
        /// If set to true internal call to _wlanManager to scan will be resolved immediately.
        /// </param>
        /// <returns>
        /// A task representing at some point in the future a DockStation structure representing
        /// all wireless docks which were detected during the scan.
        /// </returns>
        public async Task<DockStation[]> ScanAsync(bool doNotScanWhileAssociated = true)
        {
            var networkEntries = await this._wlanManager.ScanAsync(doNotScanWhileAssociated);
            return GetDockStationsFromNetworkEntries(networkEntries);
        }

        /// <summary>
        /// Gets the cached scan results.
        /// </summary>
        /// <returns>
        /// DockStation array representing dock stations which were found during
        /// the most resent call to ScanAsync.
        /// </returns>
        /// <remarks>
        /// This method does not trigger a new scan. It returns the cached results from the last scan.
        /// </remarks>
        public DockStation[] GetCachedScanResults()
        {
            return GetDockStationsFromNetworkEntries(this._wlanManager.GetCachedScanResults());
        }

        private DockStation[] GetDockStationsFromNetworkEntries(DockingManager.WlanApiWrapper.NetworkEntry[] networkEntries)
        {
            var dockStations = new List<DockStation>();

            try
            {
                // A null array throws here and is caught below, giving an empty result.
                foreach (var networkEntry in networkEntries)
                {
                    // Entries without the dock vendor element are not docks and are skipped.
                    var dockIe = GetDockIe(networkEntry.IesData);
                    if (!dockIe.HasValue)
                    {
                        continue;
                    }

                    // create entryEx from networkEntry
                    var entryEx = Mapper.Map<NetworkEntry>(networkEntry);
                    entryEx.DockParams = dockIe.Value.DockParams;

                    this._managerTracer.WriteDebugLog(string.Format("New dock found - Name: {0}, Id: {1}", entryEx.DockParams.DockName, entryEx.DockParams.DockId));

                    // look for the dock with the same Dock Id
                    var existingDockStation = dockStations.FirstOrDefault(d => (!string.IsNullOrEmpty(d.DockId) && d.DockId.Equals(entryEx.DockParams.DockId)));
                    // Entries join the first station with the same non-empty dock id (exact,
                    // case-sensitive). The station id is that of its chosen entry, so an 11ad
                    // entry decides it. An entry with an empty id always starts its own station.
                    if (existingDockStation != null)
                    {
                        existingDockStation.NetworkEntries.Add(entryEx);
                    }
                    else
                    {
                        var newDockStation = new DockStation();
                        newDockStation.NetworkEntries.Add(entryEx);
                        dockStations.Add(newDockStation);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, but the stations built so far are still returned.
                this._managerTracer.WriteWarningLog(@"GetDockStationsFromNetworkEntries - Exception occured: " + e);
            }

            return dockStations.ToArray();
        }

        /// <summary>
        /// A task representing asynchronous operation that connects to a dock station
        /// </summary>
        /// <param name="dock">Dock name or Dock ID (according to the next param)</param>
        /// <param name="isDockId">Pass true if dock is specified with its Dock ID</param>
        /// <returns></returns>
        public async Task<ConnectResult> ConnectAsync(string dock, bool isDockId = true)
        {
            var scanResults = this.GetCachedScanResults();
            // Only cached results are searched, so a dock missing from the last scan is not found.
            // Matching is exact and case-sensitive, and the first station wins when names repeat.
            var requestedDock = scanResults.FirstOrDefault(d => isDockId ? d.DockId.Equals(dock) : d.Name.Equals(dock));
            if (requestedDock == null)
            {
                this._managerTracer.WriteWarningLog(string.Format("LinkManager.ConnectAsync: Cannot find dock {0} in the most rescent scan results, returning ConnectResult.DockNotFound", dock));
                return new ConnectResult(ConnectError.DockNotFound);
            }

            // Each station is created with one entry, so this holds for stations built here.
            if (requestedDock.NetworkEntries.Count < 1)
            {
                this._managerTracer.WriteErrorLog(string.Format("LinkManager.ConnectAsync: This should never happen. The list of available network entries for the dock is empty, returning ConnectResult.NoNetworkEntriesAvailable"));
                return new ConnectResult(ConnectError.NoNetworkEntriesAvailable);
            }

            // Use ChosenNetworkEntry when connecting.
            return await this.ConnectAsync(requestedDock.ChosenNetworkEntry);
        }

        /// <summary>
        /// A task representing asynchronous operation that connects to a dock station.
        /// </summary>
        /// <param name="networkEntry">
        /// The network entry for connecting. Because this call is asynchronous, it is your responsibility to
        /// ensure that the network entry is still valid when the asynchronous call completes.
        /// (In other words, ensure that the network has not disappeared between the time this instance was
        /// obtained and the time this method finishes.)
        /// </param>
        /// <returns>
        /// A task representing at some point in the future a ConnectResult value indicating
        /// the result of the asynchronous connection request.
        /// </returns>
        public async Task<ConnectResult> ConnectAsync(NetworkEntry networkEntry)
        {
            // networkEntry must not be null. An entry that is already connected returns Success
            // without checking the profile.
            if (networkEntry.IsConnected)
            {
                this._managerTracer.WriteDebugLog(string.Format("LinkManager.ConnectAsync: Network entry {0} is already conencted, returning ConnectResult.Success", networkEntry.Name));
                return new ConnectResult(ConnectError.Success, networkEntry);
            }

            // Without a stored profile there is nothing to connect with; the caller must pair
            // first through BeginPairing and EndPairing.
            if (!this._wlanManager.IsProfileExists(networkEntry.Name, networkEntry.InterfaceId, networkEntry.IsSecured))
            {
                this._managerTracer.WriteDebugLog(string.Format("LinkManager.ConnectAsync: No network profile exists for {0}, returning ConnectResult.PairingIsNeeded", networkEntry.Name));
                return new ConnectResult(ConnectError.PairingIsNeeded);
            }

            try
            {
                var connectApiResult = WlanApiWrapper.ConnectResult.Failure;
                // These counters allow at most 4 attempts. The first InvalidConnectionKey ends the
                // loop, because its counter starts at 1 and drops to 0.
                int retryGeneralCounter = 4, retryInvalidConnectionKeyCounter = 1;
                DateTime connectionStartTime = DateTime.Now;
                _managerTracer.WriteDebugLog(string.Format("ConnectAsync - Started L3 connection at {0}", connectionStartTime));

                // Each attempt waits 500 ms first, the first attempt included, and then allows
                // 15000 ms. Four failing attempts can take about 4 × 15.5 s = 62 s.
                while (true)
                {
                    // give scan some time to settle
                    await Task.Delay(500);

                    // try connect to L3
                    connectApiResult = await this._wlanManager.ConnectAsync(Mapper.Map<DockingManager.WlanApiWrapper.NetworkEntry>(networkEntry), 15000);

                    this._managerTracer.WriteDebugLog(string.Format("ConnectAsync - Returned {0}. <invalidConenctionKeyRetries = {1}>, <general retries = {2}>", connectApiResult, retryInvalidConnectionKeyCounter, retryGeneralCounter));
                    
                    // check if we need to retry
                    if (connectApiResult == DockingManager.WlanApiWrapper.ConnectResult.InvalidConnectionKey)
                    {
                        if (--retryInvalidConnectionKeyCounter < 1)
                        {
                            this._managerTracer.WriteDebugLog(string.Format("ConnectAsync - No more invalid conenction key retries available"));
                            break;
                        }
                    }

                    // Success short-circuits before the decrement. Any other result uses up a
                    // general retry: 4, 3, 2, 1, then stop after the fourth.
                    if (connectApiResult == DockingManager.WlanApiWrapper.ConnectResult.Success || --retryGeneralCounter <= 0)
                    {
                        break;
                    }
                }

                DateTime connectionFinishTime = DateTime.Now;
                this._managerTracer.WriteDebugLog(string.Format("ConnectAsync - Finished L3 connection at {0}. Time of connection: {1} msec", connectionFinishTime, (connectionFinishTime - connectionStartTime).TotalMilliseconds));

                // The default branch covers Success and any wrapper result not listed here.
                switch (connectApiResult)
                {
                    case DockingManager.WlanApiWrapper.ConnectResult.FailureWithNoAuthenticatingState:
                        this._managerTracer.WriteErrorLog(string.Format("LinkManager.ConnectAsync: Connect to {0} failed, returning ConnectError.GeneralFailure", networkEntry.Name));
                        return new ConnectResult(ConnectError.GeneralFailure);

                    case DockingManager.WlanApiWrapper.ConnectResult.InvalidConnectionKey:
                        this._managerTracer.WriteErrorLog(string.Format("LinkManager.ConnectAsync: Connect to {0} failed, returning ConnectResult.InvalidPairing and deleting network profile for {0}", networkEntry.Name));
                        // Deleting the profile means the next ConnectAsync returns
                        // PairingIsNeeded, so the caller has to pair again.
                        this._wlanManager.DeleteProfile(Mapper.Map<DockingManager.WlanApiWrapper.NetworkEntry>(networkEntry));
                        return new ConnectResult(ConnectError.InvalidPairing);

                    case DockingManager.WlanApiWrapper.ConnectResult.Failure:
                        this._managerTracer.WriteErrorLog(string.Format("LinkManager.ConnectAsync: Connect to {0} failed, returning ConnectResult.GeneralFailure", networkEntry.Name));
                        return new ConnectResult(ConnectError.GeneralFailure);

                    case DockingManager.WlanApiWrapper.ConnectResult.Cancelled:
                        this._managerTracer.WriteErrorLog("LinkManager.ConnectAsync canceled!");
                        return new ConnectResult(ConnectError.Canceled);

                    default:
                        this._managerTracer.WriteDebugLog(string.Format("LinkManager.ConnectAsync: Connect to {0} succeded, returning ConnectResult.Success.", networkEntry.Name));
                        return new ConnectResult(ConnectError.Success, networkEntry);
                }
            }
            catch (Exception e)
            {
                // Any exception, wherever it was thrown, is reported as InvalidPairing, but the
                // profile is not deleted on this path.
                this._managerTracer.WriteErrorLog(e.InnerException != null
                    ? string.Format("LinkManager.ConnectAsync: Exception during connect. Inner exception: {0}. Returning: ConnectResult.InvalidPairing", e.InnerException)
                    : string.Format("LinkManager.ConnectAsync: Exception during connect. Exception: {0}. Returning: ConnectResult.InvalidPairing", e));
                
                // call to Native API failed
                return new ConnectResult(ConnectError.InvalidPairing);
            }
        }

        /// <summary>
        /// A task representing asynchronous operation that disconnects from a network.
        /// </summary>
        /// <param name="interfaceId">The adapter interface GUID of the network to disconnect.</param>
        /// <returns>
        /// A task representing at some point in the future a Boolean value indicating if
        /// the network was disconnected (true) or not (false).
        /// </returns>
        public async Task<bool> DisconnectAsync(Guid interfaceId)
        {
            try
            {
                // Waits up to 5000 ms. An exception gives false instead of propagating.
                return await this._wlanManager.DisconnectAsync(interfaceId, 5000);
            }
            catch(Exception e)
            {
                this._managerTracer.WriteErrorLog(e.InnerException != null
                            ? string.Format("LinkManager.DisconnectAsync: Exception during disconnect. Inner exception: {0}. Returning: false", e.InnerException)
                            : string.Format("LinkManager.DisconnectAsync: Exception during disconnect. Exception: {0}. Returning: false", e));

                // call to Native API failed
                return false;
            }
        }

        /// <summary>
        /// A task representing asynchronous operation that disconnects from a network.
        /// </summary>
        /// <param name="dock">The dock station to disconnect. Same as ConnectAsync</param>
        /// <param name="isDockId">Same as ConnectAsync</param>
        /// <returns></returns>
        public async Task<bool> DisconnectAsync(string dock, bool isDockId)
        {
            var scanResults = this.GetCachedScanResults();
            // Only a station whose chosen entry is connected right now matches. A dock that is
            // scanned but not connected gives false.
            var requestedDock = scanResults.FirstOrDefault(d => isDockId ? d.DockId.Equals(dock) && d.ChosenNetworkEntry.IsConnected : d.Name.Equals(dock) && d.ChosenNetworkEntry.IsConnected);
            if (requestedDock == null)
            {
                this._managerTracer.WriteWarningLog(string.Format("LinkManager.DisconnectAsync: Cannot find dock {0} in the most rescent scan results, returning false", dock));
                return false;
            }

            // Use ChosenNetworkEntry when disconnecting.
            return await this.DisconnectAsync(requestedDock.ChosenNetworkEntry.InterfaceId);
        }

        /// <summary>
        /// Uses the same name, interface and security test as ConnectAsync and BeginPairing.
        /// </summary>
        public bool IsPairingNeeded(NetworkEntry networkEntry)
        {
            return !this._wlanManager.IsProfileExists(networkEntry.Name, networkEntry.InterfaceId, networkEntry.IsSecured);
        }

        /// <summary>
        /// Return PairingResult.NoPairingNeeded if a profile for the requested dock station exists in the
        /// system, and no pairing is required.
        /// Else, create a new GUID that represents this pairing operation (to be supplied when calling
        /// EndPairing), and return PairingResult.PairingStarted that will determine if password & security
        /// are require for the network entry.
        /// Note that it is the caller's responsibility to always call EndPairing after BeginPairing
        /// returns PairingStarted, in order to avoid wasting memory for an unfinished pairing operation.
        /// </summary>
        /// <param name="dock">
        /// The dock station to pair. Same as ConnectAsync
        /// </param>
        /// <param name="isDockId">
        /// Same as ConnectAsync
        /// </param>
        /// <param name="method">One of the following <see cref="PairingMethods"/>
        ///     <para><strong>PairingMethods.NoPairingMethods</strong> if not required.</para>
        ///     <para><strong>PairingMethods.Passphrase</strong> if requires passphrase entry.</para>
        ///     <para><strong>PairingMethods.PinEntry</strong> if PIN entry is required.</para>
        /// </param>
        /// <returns>PairingResult structure representing the result of the opration.</returns>
        public PairingResult BeginPairing(string dock, bool isDockId, PairingMethods method)
        {
            // get cached scan results (same as ConnectAsync)
            var scanResults = this.GetCachedScanResults();
            // Same lookup as ConnectAsync: cached results only, exact match, first station wins.
            var requestedDock = scanResults.FirstOrDefault(d => isDockId ? d.DockId.Equals(dock) : d.Name.Equals(dock));
            if (requestedDock == null)
            {
                this._managerTracer.WriteWarningLog(string.Format("LinkManager.BeginPairing: Cannot find dock {0} in the most rescent scan results, returning PairingResult.DockNotFound", dock));
                return new PairingResult(PairingError.DockNotFound);
            }

            if (requestedDock.NetworkEntries.Count < 1)
            {
                this._managerTracer.WriteErrorLog(string.Format("LinkManager.BeginPairing: This should never happen. The list of available network entries for the dock is empty, returning PairingResult.NoNetworkEntriesAvailable"));
                return new PairingResult(PairingError.NoNetworkEntriesAvailable);
            }

            // Use ChosenNetworkEntry when pairing.
            return BeginPairing(requestedDock.ChosenNetworkEntry, method);
        }

        /// <summary>
        /// Return PairingResult.NoPairingNeeded if a profile for the requested network entry exists
        /// in the system, and no pairing is required.
        /// Else, create a new GUID that represents this pairing operation (to be supplied when calling
        /// EndPairing), and return PairingResult.PairingStarted that will determine if password & security
        /// are require for the network entry.
        /// Note that it is the caller's responsibility to always call EndPairing after BeginPairing
        /// returns PairingStarted, in order to avoid wasting memory for an unfinished pairing operation.
        /// </summary>
        /// <param name="networkEntry">
        /// The network entry to pair. Same as ConnectAsync
        /// </param>
        /// <param name="method">One of the following <see cref="PairingMethods"/>
        ///     <para><strong>PairingMethods.NoPairingMethods</strong> if not required.</para>
        ///     <para><strong>PairingMethods.Passphrase</strong> if requires passphrase entry.</para>
        ///     <para><strong>PairingMethods.PinEntry</strong> if PIN entry is required.</para>
        /// </param>
        /// <returns>PairingResult structure representing the result of the opration.</returns>
        public PairingResult BeginPairing(NetworkEntry networkEntry, PairingMethods method)
        {
            // _pairings is read and written only under this lock, in BeginPairing and EndPairing.
            // The id is a 32-bit GUID hash widened to 64 bits, so a negative hash such as -1
            // becomes 0xFFFFFFFFFFFFFFFF. If an id repeats, Dictionary.Add throws
            // ArgumentException.
            lock (this._pairings)
            {
                // generate a new id for the pairing
                ulong pairingId = (System.UInt64)System.Guid.NewGuid().GetHashCode();

                // An existing profile ends pairing here, and no id is stored.
                if (this._wlanManager.IsProfileExists(networkEntry.Name, networkEntry.InterfaceId, networkEntry.IsSecured))
                {
                    this._managerTracer.WriteDebugLog(string.Format("LinkManager.BeginPairing: Network profile already exists for {0}, returning PairingResult.NoPairingIsNeeded", networkEntry.Name));
                    return new PairingResult(PairingError.NoPairingIsNeeded);
                }

                // the passed pairing method must match the network entry supported pairing methods
                if ((networkEntry.PairingMethods & method) == PairingMethods.UndefinedPairingMethods)
                {
                    // Rejected when the requested method shares no flag with the entry's supported
                    // methods.
                    this._managerTracer.WriteErrorLog(string.Format("LinkManager.BeginPairing: Invalid pairing method provided for {0}, returning PairingResult.InvalidPairingMethod", networkEntry.Name));
                    return new PairingResult(PairingError.InvalidPairingMethod);
                }

                // add id to dictionary
                this._pairings.Add(pairingId, networkEntry);

                // The entry stays stored by reference until EndPairing removes it; an id that is
                // never ended stays in the dictionary. secured depends only on the requested
                // method, not on networkEntry.IsSecured.
                bool secured = method == PairingMethods.Passphrase || method == PairingMethods.PinEntry;

                this._managerTracer.WriteDebugLog(string.Format("LinkManager.BeginPairing: Pairing to {0} has been started, returning PairingResult.PairingStarted.", networkEntry.Name));
                return new PairingResult(PairingError.PairingStarted, pairingId, secured);
            }
        }

        public PairingError EndPairing(UInt64 pairingId, object data)
        {
            lock (this._pairings)
            {
                // make sure the provided id is valid
                NetworkEntry networkEntry;
                // Both unknown ids and ids already ended are rejected.
                if (!this._pairings.TryGetValue(pairingId, out networkEntry))
                {
                    this._managerTracer.WriteErrorLog(string.Format("LinkManager.EndPairing: Invalid pairing ID: {0}, returning PairingResult.InvalidPairingId.", pairingId));
                    return PairingError.InvalidPairingId;
                }

                // The id is removed before validation, so a failed EndPairing cannot be retried
                // with the same id. BeginPairing must be called again.
                this._pairings.Remove(pairingId);            

                // if the object is a string, treat it a passphrase
                string passphrase = data as string;
                // Data that is not a string gives a null passphrase. Null or empty leaves any
                // earlier Passphrase on the entry untouched.
                if (!string.IsNullOrEmpty(passphrase))
                {
                    // This changes the caller's own entry, the same object stored by BeginPairing.
                    networkEntry.Passphrase = passphrase;
                }

                // Secured networks need a passphrase in this call. A whitespace-only one was
                // stored above but is rejected here, and the check uses the entry's IsSecured, not
                // the pairing method.
                if (networkEntry.IsSecured && string.IsNullOrWhiteSpace(passphrase))
                {
                    this._managerTracer.WriteErrorLog(string.Format("LinkManager.EndPairing: NetworkEntry is secured and no password was provided. Returning PairingResult.InvalidPairingMethod.", networkEntry.Name));
                    return PairingError.InvalidPairingMethod;
                }

                // try to create the profile        
                if (!(this._wlanManager.CreateProfile(Mapper.Map<DockingManager.WlanApiWrapper.NetworkEntry>(networkEntry))))
                {
                    // The profile is built from the mapped entry, including any passphrase set
                    // above.
                    this._managerTracer.WriteErrorLog(string.Format("LinkManager.EndPairing: Create profile for {0} has failed, returning PairingResult.CannotCreateProfile.", networkEntry.Name));
                    return PairingError.CannotCreateProfile;
                }

                this._managerTracer.WriteDebugLog(string.Format("LinkManager.BeginPairing: Pairing to {0} success, returning PairingResult.Success.", networkEntry.Name));

                // all good, pairing was done successfully
                return PairingError.Success;
            }
        }

        public IEnumerable<NetworkAdapterInfo> GetNetworkAdaptersInfo(IEnumerable<Guid> adapterIdsFilter = null)
        {
            // A null filter is handed to the wrapper unchanged.
            return Mapper.Map<IEnumerable<NetworkAdapterInfo>>(this._wlanManager.GetNetworkAdaptersInfo(adapterIdsFilter));
        }

        private Ieee80211IeAthDockSvc? GetDockIe(byte[] iesBytes)
        {
            if (iesBytes == null)
                return null;
            
            for (int i = 0; i < iesBytes.Length; i++)
            {
                // The search looks for a vendor-specific element (0xDD) whose length fits the
                // remaining bytes and whose next four bytes are the fixed values tested. Requiring
                // i + 7 < Length keeps the version byte readable. The scan moves one byte at a
                // time.
                if ((i + 7 < iesBytes.Length)
                    && (iesBytes[i] == 0xDD)
                    && (iesBytes[i + 1] <= iesBytes.Length - i - 2)
                    && (iesBytes[i + 2] == 00) && (iesBytes[i + 3] == 0x03) && (iesBytes[i + 4] == 0x7f) && (iesBytes[i + 5] == 0x05))
                {
                    // match found! we are at the beginning of the vendor information element
                    byte[] ieBytes = new byte[iesBytes[i + 1] + 2];
                    // The copy is the length byte's value plus the 2 header bytes; for example, a
                    // length of 48 gives 50 bytes.
                    Array.Copy(iesBytes, i, ieBytes, 0, ieBytes.Length);
                    Ieee80211IeAthDockSvc ieDockStructure = new Ieee80211IeAthDockSvc();

                    // Byte i + 7 is the version (after id, length, 3 OUI bytes, type and subtype).
                    // Above 1 selects the new layout; 0 or 1 selects the old one.
                    if (iesBytes[i + 7] > 1)
                    {
                        // we can try deserialize it to the new Ieee80211IeAthDockSvc
                        try
                        {
                            ieDockStructure = MarshalByteArrayToStruct<Ieee80211IeAthDockSvc>(ieBytes);
                        }
                        catch(Exception e)
                        {
                            _managerTracer.WriteWarningLog("Exception in GetDockIe: " + e);
                            // On failure the search continues from the next byte, looking for
                            // another matching element.
                            continue;
                        }

                        return ieDockStructure;
                    }
                    else
                    {
                        Ieee80211IeAthDockSvcOld ieOldStructure;

                        try
                        {
                            ieOldStructure = MarshalByteArrayToStruct<Ieee80211IeAthDockSvcOld>(ieBytes);
                            ieDockStructure = new Ieee80211IeAthDockSvc(ieOldStructure);
                        }
                        catch(Exception e)
                        {
                            _managerTracer.WriteWarningLog("Exception in GetDockIe: " + e);
                            continue;
                        }
                    }

                    return ieDockStructure;
                }
            }

            return null;
        }

        private T MarshalByteArrayToStruct<T>(byte[] bytes) where T : struct
        {
            // the struct is read in full, so a shorter element is padded with zeros up to the struct size
            int structSize = Marshal.SizeOf(typeof(T));
            // Longer input is not trimmed; PtrToStructure reads only the struct's size, so
            // trailing bytes are ignored. Zero padding leaves any missing fields as zero or empty.
            if (bytes.Length < structSize)
            {
                byte[] padded = new byte[structSize];
                Array.Copy(bytes, padded, bytes.Length);
                bytes = padded;
            }

            // allocate unmanaged memory and copy struct bytes into it
            GCHandle gcHandle = new GCHandle();
            // The array stays pinned so its address cannot move while PtrToStructure reads it.
            try
            {
                gcHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                // convert unmanaged memory back into a managed struct and return it
                return (T)Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                // Alloc can throw before the handle is assigned, so Free is called only on an
                // allocated handle.
                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }
            }
        }

        /// <summary>
        /// The handlers are removed before the wrapper is disposed, so the wrapper no longer holds
        /// references to this instance.
        /// </summary>
        public void Dispose()
        {
            // unsubscribe from wlanManager capabilities
            this._wlanManager.Connected -= this.WlanManagerConnected;
            this._wlanManager.RoamingStart -= this.WlanManagerRoamingStart;
            this._wlanManager.Disconnected -= this.WlanManagerDisconnected;
            this._wlanManager.Disconnecting -= this.WlanManagerDisconnecting;

            this._wlanManager.Dispose();
        }
     }

}
