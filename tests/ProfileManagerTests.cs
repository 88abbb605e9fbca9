/*
 * ProfileManager is exercised directly on profiles stored with Store, each test instance writing
 * to its own temporary file. The candidate tests show that the lowest Rank wins, and which
 * profiles each lookup skips. Skipped profiles include secured mismatches, auto dock off, a Close
 * proximity against a Far station, and name-only profiles once an id-bearing profile claims the
 * name. The remaining tests cover naming of new profiles and rank renumbering, flag updates for
 * the default dock name, and how the file survives a failed write or corrupted contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DockingManager.ProfileManager;
using Xunit;

namespace DockingManager.Tests
{
    using Profile = global::DockingManager.ProfileManager.Profile;

    /// <summary>ProfileManager's rules for choosing, naming, ranking and restoring profiles.</summary>
    public class ProfileManagerTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets a fresh manager and a file
        /// path of its own.
        /// </summary>
        private readonly ProfileManager.ProfileManager _manager = new ProfileManager.ProfileManager
        {
            FilePathProfilesStorage = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid() + ".dat")
        };

        private static ProfileManager.DockStation Station(string name, string id, bool secured = false)
        {
            // Stations are always reported at Far range; the autoconnect test depends on it.
            return new ProfileManager.DockStation { Name = name, DockId = id, IsSecured = secured, ProximityRange = ProximityRange.Far };
        }

        private Profile Store(string name, string dockName, string dockId, int rank, bool autoDock = true, bool secured = false, byte proximity = 0)
        {
            var profile = new Profile
            {
                ProfileName = name, DockName = dockName, DockId = dockId, Rank = rank, IsEnabledAutoDock = autoDock,
                SecurityOption = secured ? 1 : 0, Password = secured ? "key-" + name : null, ProximityRange = proximity
            };
            _manager.Update(new List<Profile> { profile });
            return profile;
        }

        [Fact]
        public void AutoconnectCandidateIsTheLowestRankedAcceptableAutoDockProfile()
        {
            Store("secured", "Desk", "ID-1", 1, secured: true);
            Store("manual", "Desk", "ID-1", 2, autoDock: false);
            Store("too far", "Desk", "ID-1", 3, proximity: (byte)ProximityRange.Close);
            Store("chosen", "Desk", "ID-1", 5);
            Store("later", "Desk", "ID-1", 6);
            var desk = Station("Desk", "ID-1");

            // Ranks 1 to 3 each fail one rule for this unsecured Far station, so rank 5 wins over
            // rank 6.
            var candidate = _manager.GetAutoconnectCandidate(new List<ProfileManager.DockStation> { desk });

            Assert.Equal("chosen", candidate.ProfileName);
            // The candidate carries the very station instance it matched.
            Assert.Same(desk, candidate.DockStation);
            // For a secured station, the secured rank-1 profile wins.
            Assert.Equal("secured", _manager.GetAutoconnectCandidate(new List<ProfileManager.DockStation> { Station("Desk", "ID-1", true) }).ProfileName);
            // No profile has ID-2, and every stored profile has an id, so nothing matches by name
            // either.
            Assert.Null(_manager.GetAutoconnectCandidate(new List<ProfileManager.DockStation> { Station("Desk", "ID-2") }));
        }

        [Fact]
        public void AutoconnectCandidateByNameOnlyWithoutAnIdAndWhenNoIdProfileHasTheName()
        {
            Store("by name", "Lab", null, 1, secured: true);
            // The name differs in case and the station's id appears in no profile, yet the id-less
            // profile still matches.
            var lab = Station("LAB", "ID-7", true);

            var candidate = _manager.GetAutoconnectCandidate(new List<ProfileManager.DockStation> { lab });

            Assert.Equal("by name", candidate.ProfileName);
            // Choosing the candidate copies the profile's password onto the station's Passphrase.
            Assert.Equal("key-by name", lab.Passphrase);
            Store("with id", "Lab", "ID-8", 2);
            // Once another profile with an id uses the name, the id-less one stops matching by
            // name.
            Assert.Null(_manager.GetAutoconnectCandidate(new List<ProfileManager.DockStation> { lab }));
        }

        [Fact]
        public void ManualCandidateIgnoresAutoDockButKeepsSecurity()
        {
            Store("manual", "Desk", "ID-1", 1, autoDock: false);
            Store("legacy", "Hall", null, 2, autoDock: false);

            // Auto dock being off does not exclude a manual candidate.
            Assert.Equal("manual", _manager.GetManualConnectCandidate(Station("Desk", "ID-1")).ProfileName);
            // A secured station gets no candidate from an unsecured profile.
            Assert.Null(_manager.GetManualConnectCandidate(Station("Desk", "ID-1", true)));
            // Id-less profiles still match by name, ignoring case.
            Assert.Equal("legacy", _manager.GetManualConnectCandidate(Station("hall", "ID-3")).ProfileName);
            Assert.Equal("manual", _manager.GetProfile(Station("Desk", "ID-1")).ProfileName);
        }

        [Fact]
        public void AutoscanCandidateIsOnlyTheBestAutoDockProfileWithAnId()
        {
            Store("no id", "Hall", null, 1);
            Store("manual", "Desk", "ID-1", 2, autoDock: false);
            Store("best", "Desk", "ID-2", 3);
            Store("second", "Lab", "ID-3", 4);

            // Only one profile comes back: the id-less one and the auto-dock-off one are skipped,
            // and rank 3 beats rank 4.
            Assert.Equal(new[] { "best" }, _manager.GetAutoscanCandidates().Select(p => p.ProfileName));
        }

        [Fact]
        public void NewProfilesGetUniqueNamesAndRanksAreRenumberedAfterDelete()
        {
            // Updating from a station creates a profile named after the dock; a second dock with
            // the same name gets the suffix " (2)".
            _manager.Update(Station("Desk", "ID-1"));
            _manager.Update(Station("Desk", "ID-2"));
            var hall = Store("Hall", "Hall", "ID-3", 5);

            // Removes the first "Desk" profile; the others are renumbered from 0 whatever ranks
            // they had, Hall's 5 included.
            _manager.Delete(_manager.GetAll().First());

            var all = _manager.GetAll();
            Assert.Equal(new[] { "Desk (2)", "Hall" }, all.Select(p => p.ProfileName));
            Assert.Equal(new[] { 0, 1 }, all.Select(p => p.Rank));
        }

        [Fact]
        public void UnconfiguredDockGetsNoProfileFromItsFlags()
        {
            _manager.DefaultDockStationName = "Unconfigured";
            var dock = Station("Unconfigured", "ID-9");

            // None of these three flag updates creates a profile for a dock named
            // DefaultDockStationName.
            _manager.UpdateHotPlug(dock, false);
            _manager.UpdateIsDocking(dock, true);
            _manager.UpdateIsUnDocking(dock, true);

            Assert.Empty(_manager.GetAll());
        }

        [Fact]
        public void FailedWriteIsReportedAndKeepsTheStoredProfiles()
        {
            Store("kept", "Desk", "ID-1", 1);
            // A directory at the file path plus "_tmp" makes the next write fail; File.Delete
            // first clears any leftover file there and does not throw if none exists.
            var backup = _manager.FilePathProfilesStorage + "_tmp";
            File.Delete(backup);
            Directory.CreateDirectory(backup);

            // The IOException reaches the caller, and the profile stored earlier is still read
            // back afterwards.
            Assert.Throws<IOException>(() => _manager.Update(Station("Hall", "ID-2")));

            Assert.Equal("kept", _manager.GetAll().Single().ProfileName);
        }

        [Fact]
        public void CorruptedProfileFileIsRestoredFromItsBackup()
        {
            Store("kept", "Desk", "ID-1", 1);
            var bytes = File.ReadAllBytes(_manager.FilePathProfilesStorage);
            // Same length, every byte zero.
            File.WriteAllBytes(_manager.FilePathProfilesStorage, new byte[bytes.Length]);

            Assert.Equal("kept", _manager.GetAll().Single().ProfileName);
            // Reading also rewrites the file with its earlier bytes, besides returning the
            // profile.
            Assert.Equal(bytes, File.ReadAllBytes(_manager.FilePathProfilesStorage));
        }
    }
}
