/*
 * Discovery tests build a simulated air with the Air helper, write it out, then read it back
 * through a DockingManager made by Air.Manager(). The first test checks three things. Several BSS
 * entries carrying the same dock unique id collapse into one dock. Both dock IE layouts (version 1
 * and 2) decode into names, ids and devices. A BSS with only an SSID element yields no dock. The
 * second test checks that a dock advertising an empty name takes the name of the stored profile
 * whose DockId matches it.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DockingManager.Tests
{
    public class DiscoveryTests
    {
        [Fact]
        public async Task DiscoverGroupsEntriesPerDockAndParsesBothLayouts()
        {
            // NewDock60 and NewDock5 carry the same unique id, so they must end up as two network
            // entries of one dock. The old dock's slot given an address and its slot with cid 0xEF
            // feed the busy and class assertions below.
            new Air()
                .Bss("OldDock", "00:03:7f:00:00:01", 5180, null,
                    Air.DockIe(1, "Old Dock", new byte[] { 1, 2, 3, 4, 5, 6 },
                        Air.Slot(0x045e, 0x00cb), Air.Slot(0x17e9, 0x9999, "127.0.0.9"), Air.Slot(0x045e, 0x9999), Air.Slot(0x1234, 0x0001, cid: 0xEF)))
                .Bss("NewDock60", "00:03:7f:00:00:02", 60480, "secret",
                    Air.DockIe(2, "New Dock", new byte[] { 0xA, 0xB, 0xC, 0xD, 0xE, 0xF }, Air.Slot(0x046d, 0x0825)))
                .Bss("NewDock5", "00:03:7f:00:00:03", 5745, "secret",
                    Air.DockIe(2, "New Dock", new byte[] { 0xA, 0xB, 0xC, 0xD, 0xE, 0xF }, Air.Slot(0x046d, 0x0825)))
                .Bss("HomeAp", "00:11:22:33:44:55", 2437, null, Air.SsidIe("HomeAp"))
                .Write();
            using (var manager = Air.Manager())
            {
                var docks = await manager.DiscoverDocksAsync();

                // Sorted because discovery order is not what is asserted; HomeAp yields no dock at
                // all.
                Assert.Equal(new[] { "New Dock", "Old Dock" }, docks.Select(d => d.Name).OrderBy(n => n));
                var oldDock = docks.Single(d => d.Name == "Old Dock");
                // DockId comes from the unique-id bytes in the IE, written as upper-case
                // colon-separated hex, not from the BSSID.
                Assert.Equal("01:02:03:04:05:06", oldDock.DockId);
                Assert.Equal(new[] { "Basic Optical Mouse v2.0 (Microsoft Corp.)", "Video adapter (DisplayLink)", "USB Device (Microsoft Corp.)", "USB Device (Unknown)" },
                    oldDock.Devices.Select(d => d.DeviceName));
                // Only the second slot, the one given an address, counts as busy.
                Assert.Equal(new[] { false, true, false, false }, oldDock.Devices.Select(d => d.IsBusy));
                Assert.Equal(UsbDeviceClass.Miscellaneous, oldDock.Devices[3].Class);
                var newDock = docks.Single(d => d.Name == "New Dock");
                Assert.Equal("0A:0B:0C:0D:0E:0F", newDock.DockId);
                Assert.Equal(2, newDock.NetworkEntries.Count);
                // Of the two entries sharing the id, the one at 60480 is chosen over the one at
                // 5745.
                Assert.Equal("NewDock60", newDock.ChosenNetworkEntry.Name);
                Assert.True(newDock.ChosenNetworkEntry.IsSecured);
                Assert.Equal("2.1", newDock.ChosenNetworkEntry.DockParams.SxVersion);
                Assert.Equal(new[] { "Webcam C270 (Logitech, Inc.)" }, newDock.Devices.Select(d => d.DeviceName));
                // GetDockStatus returns the same docks, in the same order, as the discovery just
                // made.
                Assert.Equal(docks.Select(d => d.DockId), (await manager.GetDockStatus()).Select(d => d.DockId));
            }
        }

        [Fact]
        public async Task NamelessDockIsNamedFromItsStoredProfile()
        {
            new Air().Bss("Nameless", "00:03:7f:00:00:07", 60480, null, Air.DockIe(2, "", new byte[] { 0, 3, 0x7F, 0, 0, 7 })).Write();
            using (var manager = Air.Manager())
            {
                var profile = manager.CreateDockProfile();
                // Given in the upper-case form that discovery produces for DockId, while the BSSID
                // above is lower case.
                profile.DockId = "00:03:7F:00:00:07";
                profile.DockName = "Named By Profile";
                manager.UpdateDockProfile(profile);

                var dock = (await manager.DiscoverDocksAsync(false)).Single();

                Assert.Equal("Named By Profile", dock.Name);
            }
        }
    }
}
