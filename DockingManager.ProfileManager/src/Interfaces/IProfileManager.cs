/*
 * Declares the operations a profile manager offers: reading Profile lists (all, per dock station
 * or per BSSID), selecting candidates for automatic, scan-based or manual connection, creating,
 * updating and deleting profiles by object or Guid, and toggling auto-connect flags, alongside
 * three settable string settings.
 */
using System;
using System.Collections.Generic;

namespace DockingManager.ProfileManager.Interfaces
{
    public interface IProfileManager
    {
        string FilePathProfilesStorage { get; set; }
        string DefaultDockStationName { get; set; }
        string DefaultDockStationDisplayName { get; set; }

        List<Profile> GetAll();
        List<Profile> GetAll(DockStation dockStations);
        /// <param name="bssid">BSSID from wifi</param>
        List<Profile> GetAll(string bssid);
        /// <param name="dockStation">d station</param>
        Profile GetProfile(DockStation dockStation);
        /// <summary>
        /// Callers that omit skipProfilesInUse pass true.
        /// </summary>
        Profile GetAutoconnectCandidate(List<DockStation> dockStations, bool skipProfilesInUse = true);
        Profile[] GetAutoscanCandidates();
        Profile GetManualConnectCandidate(DockStation dockStation);

        Profile CreateProfile();
        /// <summary>
        /// Creation can start empty, from an existing Profile, or from a DockStation.
        /// </summary>
        Profile CreateProfile(Profile profile);
        Profile CreateProfile(DockStation dockStation);

        Profile Update(DockStation dockStation);
        Profile Update(Profile profile);
        /// <summary>
        /// Single-item updates return a Profile, while the batch overload returns nothing.
        /// </summary>
        void Update(IEnumerable<Profile> profiles);

        void Delete(Profile profile);
        void Delete(Guid id);

        void UpdateConnectAutomatically(DockStation dock, bool connectAutomatically);
        void UpdateProfileEnableAutoConnect(Profile profile, bool isEnabledAutoConnect);
    }
}
