/*
 * DockingManager's profile methods are tested against a profile file at a temporary path per test
 * instance, passed to Air.Manager. Dock builds a DockStation with one network entry, no devices
 * and a unique id ending in the given byte. That is enough for profiles to be created, looked up
 * and updated by dock. The tests cover creating profiles without storing them, and storing then
 * reading them back through a second manager. They also cover removal by profile or by id, and the
 * flag setters that take either a dock or a profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace DockingManager.Tests
{
    /// <summary>Dock profiles through the facade, kept in a profile file of the test's own.</summary>
    public class ProfileTests
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid() + ".dat");

        public ProfileTests()
        {
            // Writes an air with no networks; these tests never discover docks.
            new Air().Write();
        }

        internal static DockStation Dock(string name, byte id)
        {
            return new DockStation(new List<NetworkEntry>
            {
                new NetworkEntry
                {
                    Name = name,
                    DockParams = new AthDockSvcParams { DockName = name, UniqueId = new byte[] { 0, 3, 0x7F, 0, 0, id }, DockDevices = new DockDevicesInfo[0] }
                }
            });
        }

        [Fact]
        public void CreateProfilesBlankFromAProfileAndFromADock()
        {
            using (var manager = Air.Manager(_path))
            {
                // A blank profile is named "Profile". A copy keeps its Id, and a profile made from
                // a dock takes the dock's name and id with auto dock on.
                var blank = manager.CreateDockProfile();
                var copy = manager.CreateDockProfile(blank);
                var fromDock = manager.CreateDockProfile(Dock("Desk", 1));

                Assert.Equal("Profile", blank.ProfileName);
                Assert.Equal(blank.Id, copy.Id);
                Assert.Equal("Profile", copy.DockName);
                Assert.Equal("00:03:7F:00:00:01", fromDock.DockId);
                Assert.Equal("Desk", fromDock.ProfileName);
                Assert.True(fromDock.IsEnabledAutoDock);
                // Creating profiles stores nothing.
                Assert.Empty(manager.GetAllDockProfiles());

                // The list overload stores both profiles in one call.
                manager.UpdateDockProfile(new List<Profile> { fromDock, manager.CreateDockProfile(Dock("Hall", 2)) });
                Assert.Equal(new[] { "Desk", "Hall" }, manager.GetAllDockProfiles().Select(p => p.ProfileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void SavedProfilesComeBackDecryptedFromANewManager()
        {
            var desk = Dock("Desk", 1);
            using (var manager = Air.Manager(_path))
            {
                // Storing from a dock creates its profile without a CreateDockProfile call.
                manager.UpdateDockProfile(desk);
                var manual = manager.CreateDockProfile();
                manual.ProfileName = "Manual";
                manager.UpdateDockProfile(manual);
                var stored = manager.GetAllDockProfiles();
                // Edits a returned profile and stores the whole list back.
                stored[0].Password = "changed";
                manager.UpdateDockProfile(stored.ToList());
            }

            // The dock name does not appear in the file as plain UTF-8 text.
            Assert.DoesNotContain("Desk", Encoding.UTF8.GetString(File.ReadAllBytes(_path)));
            using (var manager = Air.Manager(_path))
            {
                var all = manager.GetAllDockProfiles();
                Assert.Equal(new[] { "Desk", "Manual" }, all.Select(p => p.ProfileName).OrderBy(n => n));
                // A second manager reads back the password change; all[0] is the same profile that
                // was edited as stored[0].
                Assert.Equal("changed", all[0].Password);
                // The dock overload of GetAllDockProfiles returns only that dock's profile, not
                // the manual one.
                Assert.Equal("Desk", manager.GetAllDockProfiles(desk).Single().ProfileName);
                Assert.Equal("Desk", manager.GetDockProfile(desk).ProfileName);
                // A dock with no profile gets null.
                Assert.Null(manager.GetDockProfile(Dock("Elsewhere", 9)));
            }
        }

        [Fact]
        public void RemoveProfilesByProfileAndById()
        {
            using (var manager = Air.Manager(_path))
            {
                manager.UpdateDockProfile(Dock("One", 1));
                manager.UpdateDockProfile(Dock("Two", 2));
                manager.UpdateDockProfile(Dock("Three", 3));
                var all = manager.GetAllDockProfiles();

                manager.RemoveDockProfile(all.Single(p => p.ProfileName == "One"));
                manager.RemoveDockProfile(all.Single(p => p.ProfileName == "Three").Id);
                // An unknown id removes nothing and does not throw.
                manager.RemoveDockProfile(Guid.NewGuid());

                Assert.Equal("Two", manager.GetAllDockProfiles().Single().ProfileName);
            }
        }

        [Fact]
        public void UpdateFlagsByProfileAndByDock()
        {
            var desk = Dock("Desk", 1);
            using (var manager = Air.Manager(_path))
            {
                // Updating a flag by dock creates the dock's profile when none is stored, so
                // Single finds it.
                manager.UpdateDockProfileEnableHotPlug(desk, false);
                var profile = manager.GetAllDockProfiles().Single();
                Assert.False(profile.IsEnabledHotPlug);
                manager.UpdateDockProfileEnableAutoConnect(desk, false);
                manager.UpdateDockProfileIsDocking(desk, true);
                manager.UpdateDockProfileIsUnDocking(desk, true);
                profile = manager.GetAllDockProfiles().Single();
                Assert.Equal(new[] { false, true, true }, new[] { profile.IsEnabledAutoDock, profile.IsDocking, profile.IsUnDocking });

                // each call stores the profile as given, so the next one starts from the stored profile
                manager.UpdateDockProfileEnableAutoConnect(profile, true);
                manager.UpdateDockProfileEnableHotPlug(manager.GetAllDockProfiles().Single(), true);
                manager.UpdateDockProfileIsDocking(manager.GetAllDockProfiles().Single(), false);
                manager.UpdateDockProfileIsUnDocking(manager.GetAllDockProfiles().Single(), false);

                profile = manager.GetAllDockProfiles().Single();
                // All four flags end as last set, whether each was set through the dock or through
                // the profile.
                Assert.Equal(new[] { true, true, false, false }, new[] { profile.IsEnabledAutoDock, profile.IsEnabledHotPlug, profile.IsDocking, profile.IsUnDocking });
            }
        }
    }
}
