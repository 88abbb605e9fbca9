/*
 * Stores docking profiles in one file and answers lookups for dock stations. Every public read or
 * update loads the whole profile list from FilePathProfilesStorage, changes it in memory, and
 * writes the whole list back through Save. Most of these sequences run under lockObject;
 * GetAutoconnectCandidate and GetAutoscanCandidates do not take it. A profile is matched to a
 * station by DockId first, and by dock name only when the profile's DockId is blank. Rank orders
 * the profiles: the lowest rank wins whenever several match, and new profiles get the next rank
 * after the current highest. If the file cannot be read, LoadProfilesFromFile falls back to a
 * backup copy, or to an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Instrumentation;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace DockingManager.ProfileManager
{
    public class ProfileManager : Interfaces.IProfileManager, IDisposable
    {
        /// <summary>
        /// Name that marks a station as not yet configured. IsDockUnconfigured compares each
        /// station's Name against it. While it is null, a station with a non-null Name never counts
        /// as unconfigured.
        /// </summary>
        private string _defaultDockStationName;

        private string _defaultDockStationDisplayName;

        /// <summary>
        /// Raised only by GetAutoconnectCandidate, and only when skipProfilesInUse is false. It
        /// supplies stations to leave out of candidate selection. If several handlers are attached,
        /// only the last handler's return value is used.
        /// </summary>
        public event GetDockStations FetchTemporarySkippedStations;
        private readonly Tracer _managerTracer;

        public string DefaultDockStationName
        {
            get { return _defaultDockStationName; }
            set { _defaultDockStationName = value; }
        }
        public string DefaultDockStationDisplayName
        {
            get { return _defaultDockStationDisplayName; }
            set { _defaultDockStationDisplayName = value; }
        }

        /// <summary>
        /// Serializes the load–modify–save sequences of this instance so two threads cannot
        /// interleave writes to the file. Each public method takes it separately, so composite
        /// methods such as UpdateConnectAutomatically are not atomic as a whole.
        /// </summary>
        private readonly object lockObject = new object();

        public ProfileManager()
        {
            _managerTracer = new Tracer("ProfileManager");
            try
            {
               
                // The auto-property has no initializer, so it is always empty at this point and
                // the default path under the common application-data folder is assigned. Callers
                // may point it elsewhere after construction.
                if (String.IsNullOrWhiteSpace(FilePathProfilesStorage))
                {
                    FilePathProfilesStorage =  Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.CommonApplicationData), "Profiles", "WiGigConnectionManagerProfiles.dat");
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("Cstor: {0}", e));
                throw;
            }
        }

        public string FilePathProfilesStorage { get; set; }

       

        /// <summary>
        /// Builds an unsaved profile in memory with placeholder names. Nothing reaches the file
        /// until the profile is passed to Update, which assigns it an Id and a Rank.
        /// </summary>
        public Profile CreateProfile()
        {

            var newProfile = new Profile
            {
                DockName = "Profile"
            };
            newProfile.ProfileName = newProfile.DockName; 
            Profile.ApplyProfileRestrictions(newProfile);
            return newProfile;
        }

        /// <summary>
        /// Like the parameterless overload, these only construct objects. Persisting them is up to
        /// Update.
        /// </summary>
        public Profile CreateProfile(Profile profile)
        {
            return new Profile(profile);
        }

        public Profile CreateProfile(DockStation dockStation)
        {
            return new Profile(dockStation);
        }



        /// <summary>
        /// Update dock by creating/updating profile for this dock
        /// </summary>
        /// <param name="dockStation"></param>        
        /// <returns></returns>
        public Profile Update(DockStation dockStation)
        {
            // Finds or creates the profile for the station and saves the whole list. A station
            // with the default (unconfigured) name is ignored, and the method returns null for it.
            try
            {
                Profile result = null;


                // Prevent from updating profiles on Unconnected Dock
                if (dockStation == null || IsDockUnconfigured(dockStation))
                    return result;

                lock (lockObject)
                {
                    _managerTracer.WriteInfoLog("Update(DockStation) - " + dockStation.DockId);
                    //1. Read all profiles from file.
                    List<Profile> allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);

                    //2. Search profile with same DockId - network 
                    var filteredSameProfilesId = allProfiles.FindAll(p => dockStation.DockId.Equals(p.DockId)).OrderBy(p => p.Rank).ToList();

                    //3. Profile with Same SSID if there is no profile with same BSSID
                    if (filteredSameProfilesId.Count == 0)
                    {
                        // Fallback match on name, ignoring case, but only among profiles that have
                        // no DockId yet. A profile already bound to a different DockId is never
                        // reused for this station.
                        filteredSameProfilesId =
                            allProfiles.FindAll(p =>
                                dockStation.Name.Equals(p.DockName, StringComparison.InvariantCultureIgnoreCase) &&
                                String.IsNullOrWhiteSpace(p.DockId)).OrderBy(p => p.Rank).ToList();
                    }

                    //6. If no Profiles at all - create new profile.
                    if (filteredSameProfilesId.Count == 0)
                    {
                        // The new profile gets rank max+1; for example, existing ranks 0, 1 and 4
                        // give 5. Its Id stays Guid.Empty until Save assigns one.
                        var newProfile = new Profile(dockStation)
                        {
                            Rank = GetRank(allProfiles)
                        };
                        // Must run before the profile is added to allProfiles, or the profile
                        // would count itself as a duplicate name.
                        UpdateUniqueName(allProfiles, newProfile);
                        result = newProfile;
                        allProfiles.Add(newProfile);
                    }
                    else if (filteredSameProfilesId.Count >= 1)
                    {
                        //7. Else Update Profile and save it
                        result = filteredSameProfilesId.First();
                        // The station's passphrase, security state and name always overwrite the
                        // lowest-ranked matching profile. The profile name is filled only if it is
                        // blank, and the DockId only if it is empty, so an existing binding is
                        // never changed.
                        result.Password = dockStation.Passphrase;
                        result.SecurityOption = dockStation.IsSecured ? (int)(SecurityLevel.Enable) : (int)(SecurityLevel.Disable);
                        result.DockName = dockStation.Name;

                        if (String.IsNullOrWhiteSpace(result.ProfileName)) result.ProfileName = dockStation.Name;
                        Profile.ApplyProfileRestrictions(result);
                        // Allow update AP-bssid only if was empty                    
                        if (String.IsNullOrWhiteSpace(result.DockId)) result.DockId = dockStation.DockId;

                        _managerTracer.WriteDebugLog(string.Format("Property 'IsEnabledAutoConnect' has changed to {0} for profile - SSID: '{1}', BSSID: '{2}'.",
                                result.IsEnabledAutoDock, result.DockName, result.DockId));
                    }


                    // Also assigns a new Guid to the created profile. Because that object is the
                    // one returned, a caller can pass it straight back to Update(Profile) and it
                    // will be found by Id.
                    Save(allProfiles, FilePathProfilesStorage);
                }
                return result;
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("Update(IDockStation): {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Overwrite Profile.
        /// </summary>
        /// <param name="profile">Profile (and related Settings) to add.</param>        
        public Profile Update(Profile profile)
        {
            try
            {
                // Matches by Id inside FindAndUpdate. A profile whose Id is not in the file is
                // appended as a new entry rather than rejected.
                if (profile == null) return profile;
                lock (lockObject)
                {
                    _managerTracer.WriteInfoLog("Update(Profile) - " + profile.ProfileName);
                    List<Profile> allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                    // The incoming object is returned as given, after ApplyProfileRestrictions has
                    // run on it. Save may also have given it a fresh Id if it had none.
                    FindAndUpdate(profile, allProfiles);
                    Save(allProfiles, FilePathProfilesStorage);
                    return profile;
                } 
            }   
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("Update(Profile): {0}", e));
                throw;
            }
        }


        public void Update(IEnumerable<Profile> profiles)
        {
            try
            {
                if (profiles == null) return;

                List<Profile> allProfiles;
                lock (lockObject)
                {
                    allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);                    
                    // All profiles are merged into a single loaded list and written with one Save.
                    // A failure partway through leaves the file untouched.
                    foreach (var profile in profiles)
                    {
                        _managerTracer.WriteInfoLog("Update(Profile) - " + profile.ProfileName);                                      
                        FindAndUpdate(profile, allProfiles);
                    }
                    Save(allProfiles, FilePathProfilesStorage);
                }

            }
            catch (Exception e) { _managerTracer.WriteErrorLog(string.Format(" {0}", e)); throw; }
        }

  

        public void Delete(Profile profile)
        {
            if (profile == null) return;
            Delete(profile.Id);
        }

        /// <summary>
        /// Removes by Id, then renumbers the ranks so they stay contiguous. An unknown Id only
        /// produces an error log. Load and save exceptions are not caught here, so they reach the
        /// caller.
        /// </summary>
        public void Delete(Guid id)
        {
            List<Profile> allProfiles;
            Profile profile;
            lock (lockObject)
            {
                try
                {
                    _managerTracer.WriteInfoLog(string.Format("Delete - {0}", id));
                    allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                    profile = allProfiles.FirstOrDefault(p => p.Id.Equals(id));
                    if (profile != null)
                    {
                        allProfiles.Remove(profile);
                        // Closes the gap left by the removed entry; for example, ranks 0, 1, 2
                        // become 0, 1 after deleting rank 1.
                        allProfiles = RenumberRanks(allProfiles);
                        Save(allProfiles, FilePathProfilesStorage);
                        return;
                    }
                    // Thrown only to be caught a few lines below. The caller sees no exception for
                    // a missing Id.
                    throw new KeyNotFoundException(string.Format("Profile was not found by ID :{0}", id));
                }
                catch (KeyNotFoundException e)
                {
                    _managerTracer.WriteErrorLog(string.Format("Failed to delete Profile: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Returns a fresh list from the file, sorted by rank. Changes made to the returned objects
        /// are not stored unless they are passed back to Update.
        /// </summary>
        public List<Profile> GetAll()
        {
            try
            {
                List<Profile> allProfiles;
                lock (lockObject)
                {
                    allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                }
                return allProfiles;
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetAll: {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Return  profiles for dock. NOTE: multiple profiles for one Dock possible as long several SSID could be used
        /// to connect th emsame Dock.
        /// </summary>
        /// <param name="dockStation"></param>
        /// <returns></returns>
        public List<Profile> GetAll(DockStation dockStation)
        {
            try
            {
                if (dockStation == null) return new List<Profile>();

                lock (lockObject)
                {
                    _managerTracer.WriteInfoLog("GetAll(DockStation) - " + dockStation.DockId);
                    var allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                    // Compares DockId ignoring case. Profiles known only by name, with an empty
                    // DockId, are not returned.
                    var foundProfiles = allProfiles.FindAll(p => string.Equals(p.DockId, dockStation.DockId, StringComparison.InvariantCultureIgnoreCase))
                        .OrderBy(p => p.Rank).ToList();

                    _managerTracer.WriteInfoLog("Profiles found:" + foundProfiles.Count);
                    return foundProfiles;
                } 
               
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetAll(IDockStation): {0}", e));
                throw;
            }
        }

        public List<Profile> GetAll(string bssid)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(bssid)) return new List<Profile>();

                lock (lockObject)
                {
                    _managerTracer.WriteInfoLog("GetAll(bssid) - " + bssid);
                    var allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                    // Unlike GetAll(DockStation), this compares DockId with a case-sensitive ==.
                    var foundProfiles = allProfiles.FindAll(p => p.DockId == bssid).OrderBy(p => p.Rank).ToList();

                    _managerTracer.WriteInfoLog("Profiles found:" + foundProfiles.Count);
                    return foundProfiles;
                }
              
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetAll(string): {0}", e));
                throw;
            }
        }


        public Profile GetManualConnectCandidate(DockStation dockStation)
        {
            try
            {
                // Picks the lowest-ranked profile whose security state agrees with the station. A
                // profile with SecurityOption Enable matches only a secured station, and any other
                // value matches only an unsecured one.
                if (dockStation == null || IsDockUnconfigured(dockStation)) return null;


                lock (lockObject)
                {
                    _managerTracer.WriteInfoLog("GetManualConnectCandidate(DockStation) - " + dockStation.DockId);
                    var allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                    //1. Search profile with same BSSID and security mode
                    var foundProfiles =
                        allProfiles.FindAll(p => p.DockId == dockStation.DockId && dockStation.IsSecured == (p.SecurityOption == (int)SecurityLevel.Enable))
                            .OrderBy(p => p.Rank).ToList();

                    //2. If no Profiles at all and dockstation exist in storage, for upgrading from previous versions
                    if (foundProfiles.Count == 0)
                    {
                        // Same name fallback as in Update(DockStation), restricted to profiles
                        // with no DockId and to the same security state.
                        foundProfiles =
                           allProfiles.FindAll(p => dockStation.Name.Equals(p.DockName, StringComparison.InvariantCultureIgnoreCase)
                               && String.IsNullOrWhiteSpace(p.DockId)&& dockStation.IsSecured == (p.SecurityOption == (int)SecurityLevel.Enable)).OrderBy(p => p.Rank).ToList();
                    }

                    _managerTracer.WriteInfoLog("Profiles found:" + foundProfiles.Count);        
                    return  foundProfiles.FirstOrDefault();
                }
                 
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetManualConnectCandidate: {0}", e));
                throw;
            }
        }

        public Profile GetProfile(DockStation dockStation)
        {
            try
            {
                // The auto-connect lookup goes first. As a side effect, it may copy the profile's
                // password into this station's Passphrase. The manual lookup is tried only when
                // that lookup returns null.
                return dockStation == null 
                    ? null 
                    : GetAutoconnectCandidate(new List<DockStation> { dockStation }) ?? GetManualConnectCandidate(dockStation);                
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetProfile: {0}", e));
                throw;
            }
        }

        public void UpdateConnectAutomatically(DockStation dock, bool connectAutomatically)
        {
            try
            {
                // Ignores null and unconfigured stations. If no stored profile matches,
                // Update(dock) creates one. The flag is then written in a second save, and only if
                // the new profile's value differs.
                if (dock == null || IsDockUnconfigured(dock)) return;
                
                var profile = GetManualConnectCandidate(dock);
                if (profile == null)
                {
                    var newProfile = Update(dock);
                    if (newProfile.IsEnabledAutoDock != connectAutomatically)
                    {
                        newProfile.IsEnabledAutoDock = connectAutomatically;
                        // newProfile already has its Id from the Save inside Update(dock), so this
                        // overwrites that entry instead of adding a duplicate.
                        Update(newProfile);
                    }
                    return;
                }
                // Only the single best-ranked matching profile receives the new value.
                profile.IsEnabledAutoDock = connectAutomatically;
                Update(profile);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateProfileConnectAutomatically: {0}", e));
                throw;
            }
        }

        public void UpdateHotPlug(DockStation dock, bool isEnabledHotPlug)
        {
            try
            {
                if (dock == null || IsDockUnconfigured(dock)) return;
                // Follows the same pattern as UpdateConnectAutomatically, but for the hot-plug
                // flag.
                var profile = GetManualConnectCandidate(dock);
                if (profile == null)
                {
                    var newProfile = Update(dock);
                    if (newProfile.IsEnabledHotPlug != isEnabledHotPlug)
                    {
                        newProfile.IsEnabledHotPlug = isEnabledHotPlug;
                        Update(newProfile);
                    }
                    return;
                }
                profile.IsEnabledHotPlug = isEnabledHotPlug;
                Update(profile);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateHotPlug: {0}", e));
                throw;
            }
        }

        public void UpdateIsDocking(DockStation dock, bool isDocking)
        {
            try
            {
                if (dock == null || IsDockUnconfigured(dock)) return;
                var profile = GetManualConnectCandidate(dock);
                if (profile == null)
                {
                    var newProfile = Update(dock);
                    if (newProfile.IsDocking != isDocking)
                    {
                        newProfile.IsDocking = isDocking;
                        Update(newProfile);
                    }
                    return;
                }

                // Unlike the two methods above, an existing match spreads the value to every
                // profile returned by GetAll(dock). Each one is saved separately. That set holds
                // only profiles whose DockId equals the station's; profiles matched only by name
                // are not in it.
                foreach (var dockProfile in GetAll(dock))
                {
                    dockProfile.IsDocking = isDocking;
                    Update(dockProfile);
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateHotPlug: {0}", e));
                throw;
            }
        }

        public void UpdateIsUnDocking(DockStation dock, bool isUnDocking)
        {
            try
            {
                if (dock == null || IsDockUnconfigured(dock)) return;
                var profile = GetManualConnectCandidate(dock);
                if (profile == null)
                {
                    var newProfile = Update(dock);
                    if (newProfile.IsUnDocking != isUnDocking)
                    {
                        newProfile.IsUnDocking = isUnDocking;
                        Update(newProfile);
                    }
                    return;
                }

                // Applies the undocking flag to all profiles with this DockId, in the same way as
                // UpdateIsDocking.
                foreach (var dockProfile in GetAll(dock))
                {
                    dockProfile.IsUnDocking = isUnDocking;
                    Update(dockProfile);
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateHotPlug: {0}", e));
                throw;
            }
        }

        ///// <summary>
        ///// Update enableAutoConnection flag
        ///// </summary>
        ///// <param name="profile"></param>
        ///// <param name="isEnabledAutoConnect"></param>
        public void UpdateProfileEnableAutoConnect(Profile profile, bool isEnabledAutoConnect)
        {
            try
            {
                // Returns without touching the file when the value is unchanged. The same check
                // guards the other three flag setters below.
                if (profile.IsEnabledAutoDock == isEnabledAutoConnect) return;
                profile.IsEnabledAutoDock = isEnabledAutoConnect;
                Update(profile);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateProfileEnableAutoConnect: {0}", e));
                throw;
            }
        }

        public void UpdateProfileEnableHotPlug(Profile profile, bool isEnabledHotPlug)
        {
            try
            {
                if (profile.IsEnabledHotPlug == isEnabledHotPlug) return;
                profile.IsEnabledHotPlug = isEnabledHotPlug;
                Update(profile);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateProfileEnableHotPlug: {0}", e));
                throw;
            }
        }

        public void UpdateProfileIsDocking(Profile profile, bool isDocking)
        {
            try
            {
                // The write happens only when the value actually changes.
                if (profile.IsDocking != isDocking)
                {
                    profile.IsDocking = isDocking;
                    Update(profile);
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateProfileIsDocking: {0}", e));
                throw;
            }
        }

        public void UpdateProfileIsUnDocking(Profile profile, bool isUnDocking)
        {
            try
            {
                if (profile.IsUnDocking != isUnDocking)
                {
                    profile.IsUnDocking = isUnDocking;
                    Update(profile);
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("UpdateProfileIsUnDocking: {0}", e));
                throw;
            }
        }
        /// <summary>
        /// Get Profile most suitable for autoconnection. Null will be returned if no auto-conecc profiles available.
        /// </summary>
        /// <param name="dockStations">list of accessible Docks (Autonnect for dock must be already enabled).</param>
        /// <returns>Profile suitable for autoconnection. NULL will be returned if no auto-conecc profiles available. </returns>
        public Profile GetAutoconnectCandidate(List<DockStation> dockStations, bool skipProfilesInUse = true)
        {
            // Chooses the profile to auto-connect with from the stations currently in reach. It
            // returns null when nothing qualifies. A chosen profile is returned with its
            // DockStation set, and usually with that station's Passphrase filled in.
            try
            {
                _managerTracer.WriteDebugLog("GetAutoconnectCandidate");
                var allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                var stations = dockStations;
                // First filter: auto-dock enabled, at least one configured station passes the
                // proximity check, and that station matches by DockId or by name when the
                // profile's DockId is blank. FindAll runs immediately, so this step sees the full
                // station list.
                var allowedProfiles = allProfiles.FindAll(p => p.IsEnabledAutoDock
                                                               && stations.Any(d => !IsDockUnconfigured(d)
                                                                                    && IsAcceptibleProfile(d, p)
                                                                                    && (d.DockId.Equals(p.DockId) ||
                                                                                        (String.IsNullOrWhiteSpace(p.DockId)
                                                                                        &&
                                                                                        d.Name.Equals(p.DockName,
                                                                                            StringComparison
                                                                                                .InvariantCultureIgnoreCase)))));
                // With skipProfilesInUse false, profiles marked IsInUse are dropped. Stations
                // reported by FetchTemporarySkippedStations are also removed, comparing DockId
                // ignoring case. The later steps only see the reduced station list.
                if (!skipProfilesInUse)
                {
                    List<DockStation> temporarySkippedStations = null;
                    if(FetchTemporarySkippedStations != null)
                        temporarySkippedStations = FetchTemporarySkippedStations();
                    allowedProfiles = allowedProfiles.FindAll(p => !p.IsInUse);
                    if (temporarySkippedStations != null)
                        stations = stations.FindAll(d => !temporarySkippedStations.Any(ss => ss.DockId.Equals(d.DockId, StringComparison.InvariantCultureIgnoreCase)));
                }


                var result = new List<Profile>();
                // Preferred match: same DockId, ignoring case, and the same security state as an
                // available station.
                if (allowedProfiles.Count > 0)
                    result = allowedProfiles.FindAll(p => stations.Any(d =>
                        d.DockId.Equals(p.DockId, StringComparison.InvariantCultureIgnoreCase) && d.IsSecured == (p.SecurityOption == (int)SecurityLevel.Enable)));

                if (result.Count() == 0)
                {
                    // Fallback used only when no DockId match exists: name-only profiles, with
                    // blank DockId, that match a station's name and security state.
                    result = allowedProfiles.FindAll(p => string.IsNullOrWhiteSpace(p.DockId) && (stations.Any(d =>
                    d.Name.Equals(p.DockName, StringComparison.InvariantCultureIgnoreCase) && d.IsSecured == (p.SecurityOption == (int)SecurityLevel.Enable))));
                }


                var profile = result.OrderBy((p) => p.Rank).FirstOrDefault();
                // A name-only winner is discarded when another stored profile with the same
                // DockName already has a DockId. For example, if "Office" has a bound profile and
                // an unbound one, and only the unbound one survived the filters, the result is
                // null.
                if (profile != null && string.IsNullOrWhiteSpace(profile.DockId) && allProfiles.Any(p => !string.IsNullOrWhiteSpace(p.DockId) && profile.DockName.Equals(p.DockName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    profile = null;
                }

                if (profile != null)
                {
                    // Stations are sorted by name, so the choice is repeatable. The first match by
                    // DockId, or by name for an unbound profile, is attached to the profile.
                    profile.DockStation = stations.OrderBy(s => s.Name).FirstOrDefault(s => string.IsNullOrWhiteSpace(profile.DockId) && s.Name.Equals(profile.DockName, StringComparison.InvariantCultureIgnoreCase) || profile.DockId == s.DockId);
                    // Thrown when no station remaining after the skip filtering matches the chosen
                    // profile. The catch below logs it and rethrows it.
                    if (profile.DockStation == null) throw new NullReferenceException("Auto connect candidate should contain DockStation to connect");

                    // A secured station that already carries a passphrase keeps it when
                    // skipProfilesInUse is true. In every other case, the stored password
                    // overwrites the station's Passphrase.
                    if (profile.DockStation.IsSecured && !string.IsNullOrEmpty(profile.DockStation.Passphrase) && skipProfilesInUse) // If DockStation was secured and DockStation.Pass was already set, optimization from next clsuter search attempts
                        return profile;

                    profile.DockStation.Passphrase = profile.Password;
                }

                return profile;
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetAutoconnectCandidate: {0}", e));
                throw;
            }
        }

        public Profile[] GetAutoscanCandidates()
        {
            try
            {
                _managerTracer.WriteDebugLog("GetAutoscanCandidates");                

                // Unlike the auto-connect search, this looks only at stored data. It does not use
                // stations or the lock.
                var allProfiles = LoadProfilesFromFile(FilePathProfilesStorage);
                var allowedProfiles = allProfiles.FindAll(p => p.IsEnabledAutoDock);
                // Only auto-dock profiles that already have a DockId are considered, ordered by
                // rank.
                var profiles = allowedProfiles.OrderBy((p) => p.Rank).Where(p => !String.IsNullOrWhiteSpace(p.DockId)).ToArray();
                // Narrows the result to the lowest-ranked profile. The array therefore has zero or
                // one element.
                if (profiles.Any()) profiles = new[] { profiles[0] };

                return profiles;
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog(string.Format("GetAutoconnectCandidate: {0}", e));
                throw;
            }

           
        }

        /// <summary>
        /// A station counts as unconfigured when its Name exactly equals DefaultDockStationName.
        /// The comparison is ordinal and case-sensitive.
        /// </summary>
        private bool IsDockUnconfigured(DockStation dock)
        {
            return dock.Name.Equals(_defaultDockStationName);
        }

        private static void UpdateUniqueName(List<Profile> allProfiles, Profile newProfile)
        {
            // Counts every existing name that starts with the new name and appends count+1. For
            // example, "Dock" and "Dock (2)" already stored turn a new "Dock" into "Dock (3)". A
            // lone "Docking" would also be counted, because it starts with "Dock".
            var sameName = allProfiles.FindAll(
                    p => p.ProfileName != null &&
                         p.ProfileName.StartsWith(newProfile.ProfileName) &&
                         p.ProfileName.Length >= newProfile.ProfileName.Length);
            if (sameName.Any())
                newProfile.ProfileName = String.Format("{0} ({1})", newProfile.ProfileName, sameName.Count + 1);
        }
        private static int GetRank(ICollection<Profile> allProfiles)
        {
            // Returns the highest rank plus one, or 0 for an empty list. Gaps are not filled;
            // RenumberRanks does that after deletes.
            return allProfiles.Count > 0 ? allProfiles.Max(p => p.Rank) + 1 : 0;
        }

        private static List<Profile> RenumberRanks(List<Profile> allProfiles)
        {
            // Sorts by the current rank, then rewrites the ranks as 0..n-1. The sorted list is
            // returned, and callers must use it rather than the list they passed in.
            allProfiles = allProfiles.OrderBy(p => p.Rank).ToList();
            for (var i = 0; i < allProfiles.Count; i++)
            {
                allProfiles[i].Rank = i;
            }
            return allProfiles;
        }

        private List<Profile> LoadProfilesFromFile(string filePath)
        {
            List<Profile> data;
            try
            {
                // Every exception type leads to the same path. A failed read is logged, and the
                // list then comes from the backup, or is empty.
                data = FilesManagement.LoadDataFromFile(filePath);
            }
            catch (CryptographicException e)
            {
                _managerTracer.WriteErrorLog("Failed to Load profiles from file: " + e.Message);
                data = RestoreCorruptedFile(filePath);
            }
            catch (SerializationException e)
            {
                _managerTracer.WriteErrorLog("Failed to Load profiles from file: " + e.Message);
                data = RestoreCorruptedFile(filePath);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog("Failed to Load profiles from file: " + e.Message);
                data = RestoreCorruptedFile(filePath);
            }

            // The list is always sorted by rank, so FindAll results elsewhere keep rank order
            // before their own OrderBy.
            return data.OrderBy(r => r.Rank).ToList();
        }

        private List<Profile> RestoreCorruptedFile(string filePath)
        {
            // Starts empty. If the main file is missing, or no backup exists, callers get no
            // profiles, and the next Save writes a new file.
            var data = new List<Profile>();
            var backupFileName = FilesManagement.GetBackupFileName(filePath);

            var hasError = false;
            try
            {
                if (File.Exists(filePath))
                {
                    // Attributes such as read-only are cleared first, so the delete can succeed.
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                    if (File.Exists(backupFileName))
                    {
                        // Loads the backup before copying it over the main file. If the copy fails
                        // after a successful load, those profiles are still returned.
                        data = FilesManagement.LoadDataFromFile(backupFileName);
                        File.Copy(backupFileName, filePath, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the restore step also causes the backup to be deleted below.
                // After that, only the returned list, possibly empty, survives.
                hasError = true;
                _managerTracer.WriteErrorLog("Failed to restore corrupted profiles file: " + e.Message);
            }
            try
            {
                // Runs only after a failed restore. Its own failure is logged and not rethrown, so
                // loading always yields a list.
                if (hasError)
                {
                    File.SetAttributes(backupFileName, FileAttributes.Normal);
                    File.Delete(backupFileName);
                }
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog("Failed to delete corrupted reserve profiles file: " + e.Message);
            }
            return data;
        }

        private void Save(List<Profile> profiles, string filepath)
        {
            try
            {
                _managerTracer.WriteInfoLog("Save to File");
                // Profiles that have never been saved get a Guid here. This changes the caller's
                // objects directly, so their Ids are known once Save returns.
                foreach (var profile in profiles.Where(profile => profile.Id.Equals(Guid.Empty)))
                {
                    profile.Id = Guid.NewGuid();
                }
                // The file is always written in rank order, whatever order the callers built the
                // list in.
                profiles = profiles.OrderBy(p => p.Rank).ToList();
                FilesManagement.SaveData(profiles, filepath);
            }
            catch (Exception e)
            {
                _managerTracer.WriteErrorLog("Failed to Save profiles to file: " + e.Message);
                throw;
            }
        }

        private static bool IsAcceptibleProfile(DockStation station, Profile profile)
        {
            var isAcceptable = true;
            // The station's ProximityRange is cast to byte and must reach the profile's minimum.
            // For example, a profile range of 3 rejects a station at 2 but accepts one at 3. The
            // check applies only when IsProximityEnabled is set.
            if (profile.IsProximityEnabled && (byte)station.ProximityRange < profile.ProximityRange)
            {
                isAcceptable = false;
            }
            return isAcceptable;
        }

        private void FindAndUpdate(Profile profile, List<Profile> allProfiles)
        {
            // Matches on Id alone. Name and DockId play no part in deciding whether an entry is
            // replaced or added.
            var existProfile = allProfiles.FirstOrDefault(p => p.Id.Equals(profile.Id));
            if (existProfile != null)
            {
                var wasEnabledAutoDock = existProfile.IsEnabledAutoDock;
                // NOTE: in case of logic change - check what needs to be copied.
                profile.ShallowCopy(existProfile);
                // Runs on the incoming profile after the copy, which is the object that
                // Update(Profile) returns.
                Profile.ApplyProfileRestrictions(profile);

                // The auto-dock change is logged only when the stored entry's flag differs from
                // its value before the copy.
                if (existProfile.IsEnabledAutoDock != wasEnabledAutoDock)
                    _managerTracer.WriteDebugLog(string.Format("Property 'IsEnabledAutoConnect' has changed to {0} for profile - SSID: '{1}', BSSID: '{2}'.",
                        existProfile.IsEnabledAutoDock, existProfile.DockName, existProfile.DockId));
            }
            else
            {
                // A new profile with rank 0 is moved to the end of the ordering. Any other rank is
                // kept as given, even if another profile already holds it.
                if (profile.Rank == 0)
                    profile.Rank = GetRank(allProfiles);
                // Renaming happens before the Add, so the profile is not counted against its own
                // name.
                UpdateUniqueName(allProfiles, profile);

                _managerTracer.WriteDebugLog(string.Format("Property 'IsEnabledAutoConnect' has changed to {0} for profile - SSID: '{1}', BSSID: '{2}'.",
                        profile.IsEnabledAutoDock, profile.DockName, profile.DockId));                
                allProfiles.Add(profile);
            }
        }

        public void Dispose()
        {
            // no any openned streams to dispose so far
        }

    }
}
