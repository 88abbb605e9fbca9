/*
 * USB docking tests run on a simulated air holding one dock whose three slots match three devices
 * offered by a USB server at serverIp. WriteAir chooses whether the camera is held by another PC
 * (Other) and which addresses the PC, dock and server use. Connect discovers, pairs without
 * authentication, connects and rediscovers, so the dock it returns lists the server's devices. The
 * tests check device lists and flags, results of docking all or single devices, errors before
 * connecting or with no server at the dock's address, and undocking, which can also end the link.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DockingManager.Tests
{
    public class UsbTests
    {
        /// <summary>
        /// Address of another PC; a slot or device given it is reported busy.
        /// </summary>
        private const string Other = "127.0.0.9";

        /// <summary>A dock with a mouse and a network adapter free and a camera held by another PC.</summary>
        private static void WriteAir(bool withBusyDevice = true, string serverIp = Air.DockIp, string pcIp = Air.PcIp, string dockIp = Air.DockIp)
        {
            // The third slot and the third device take the same holder address, so the dock's and
            // the server's views agree on the camera.
            var air = new Air(pcIp, dockIp)
                .Bss("UsbDock", "00:03:7f:05:05:05", 60480, null, Air.DockIe(2, "Usb Dock", new byte[] { 5, 5, 5, 5, 5, 5 },
                    Air.Slot(0x045e, 0x00cb), Air.Slot(0x0bda, 0x8153), Air.Slot(0x046d, 0x0825, withBusyDevice ? Other : "0.0.0.0")))
                .Server(serverIp)
                .Device("1-1:1.0", 0x045e, 0x00cb, "0.0.0.0", "USB Optical Mouse")
                .Device("1-2:1.0", 0x0bda, 0x8153, "0.0.0.0", "USB Ethernet")
                .Device("1-3:1.0", 0x046d, 0x0825, withBusyDevice ? Other : "0.0.0.0", "USB Camera");
            air.Write();
        }

        private static async Task<DockStation> Connect(DockingManager manager)
        {
            var dock = (await manager.DiscoverDocksAsync()).Single();
            var pairing = manager.BeginPairing(dock, PairingMethods.NoAuthentication);
            manager.EndPairing(pairing.PairingId, null);
            Assert.Equal(DockError.Success, (await manager.ConnectAsync(dock)).Result);
            // The dock from this second discovery is the one whose devices carry port names, which
            // the tests select by.
            return (await manager.DiscoverDocksAsync()).Single();
        }

        [Fact]
        public async Task ConnectedDockListsServerDevicesAsBusyOrDocked()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);
                // Docking the mouse first makes it the only docked device below.
                await manager.DockToDeviceAsync(dock, dock.Devices.Single(d => d.PortName == "1-1:1.0"));

                var devices = await manager.GetDevicesAsync(dock);

                // Names come from the server's device entries, not from the slot ids.
                Assert.Equal(new[] { "USB Optical Mouse", "USB Ethernet", "USB Camera" }, devices.Select(d => d.DeviceName));
                Assert.Equal(new[] { true, false, false }, devices.Select(d => d.IsDocked));
                Assert.Equal(new[] { false, false, true }, devices.Select(d => d.IsBusy));
                Assert.Equal(UsbDeviceStatus.Connected, devices[0].UsbDeviceStatus);
                // Built from vendor and product ids in upper-case hex plus the port name up to the
                // colon: 045e, 00cb and "1-1:1.0" give this string.
                Assert.Equal("USB\\VID_045E&PID_00CB\\1-1", devices[0].InstanceId);
                var samePort = new UsbDevice { PortName = "1-1:1.1", DeviceName = "USB Keyboard" };
                // The comparer counts a differently named device on port 1-1:1.1 as the same as
                // the mouse on 1-1:1.0, so Distinct keeps one.
                Assert.Single(new[] { devices[0], samePort }.Distinct(new UsbDeviceEqualityComparer()));
            }
        }

        [Fact]
        public async Task ConnectedAdapterWithoutAnAddressYet()
        {
            WriteAir(pcIp: "0.0.0.0");
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);

                // With no PC address yet, the busy flags are still read.
                Assert.Equal(new[] { false, false, true }, dock.Devices.Select(d => d.IsBusy));
            }

            WriteAir(pcIp: "0.0.0.0", dockIp: "0.0.0.0");
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);

                // With no dock address either, UnDockAllAsync with true still drops the link.
                await manager.UnDockAllAsync(dock, true);

                Assert.False((await manager.DiscoverDocksAsync()).Single().ChosenNetworkEntry.IsConnected);
            }
        }

        [Fact]
        public async Task DockAllDocksEveryFreeDevice()
        {
            WriteAir(withBusyDevice: false);
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);

                var result = await manager.DockAllAsync(dock);

                Assert.Equal(DockError.Success, result.Result);
                // With no busy device every one docks, and the result carries the updated dock.
                Assert.All(result.Dock.Devices, d => Assert.True(d.IsDocked));
                Assert.Equal(3, result.Dock.Devices.Length);
            }
        }

        [Fact]
        public async Task DockResultsWhenNotEveryDeviceCanDock()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);
                var free = dock.Devices.Where(d => !d.IsBusy).ToArray();
                var busy = dock.Devices.Single(d => d.IsBusy);

                // One busy device turns DockAllAsync into SomeDevicesFailedToDock. Docking only
                // the free ones succeeds, and the busy one alone gives DockingError.
                Assert.Equal(DockError.SomeDevicesFailedToDock, (await manager.DockAllAsync(dock)).Result);
                Assert.Equal(DockError.Success, (await manager.DockToDevicesAsync(dock, free)).Result);
                Assert.Equal(DockError.DockingError, (await manager.DockToDeviceAsync(dock, busy)).Result);
            }
        }

        [Fact]
        public async Task DockBeforeConnectingOrWithoutUsbServer()
        {
            // The server sits at an address other than the dock's.
            WriteAir(serverIp: "127.0.0.3");
            using (var manager = Air.Manager())
            {
                var dock = (await manager.DiscoverDocksAsync()).Single();
                // Docking before connecting fails with DockNotConnected.
                Assert.Equal(DockError.DockNotConnected, (await manager.DockAllAsync(dock)).Result);

                dock = await Connect(manager);
                // Connected, but with no server at the dock's address, docking gives
                // NoUsbServerFound.
                Assert.Equal(DockError.NoUsbServerFound, (await manager.DockAllAsync(dock)).Result);
            }
        }

        [Fact]
        public async Task UnDockFreesTheDevicesAndDropsTheLink()
        {
            WriteAir(withBusyDevice: false);
            using (var manager = Air.Manager())
            {
                var dock = await Connect(manager);
                // A stored profile with auto connect on, so its state after undocking can be
                // checked.
                manager.UpdateDockProfile(dock);
                manager.UpdateDockProfileEnableAutoConnect(dock, true);
                dock = (await manager.DockAllAsync(dock)).Dock;

                // Undocking one device returns the same instance found in dock.Devices and leaves
                // the other two docked.
                var device = await manager.UnDockFromDeviceAsync(dock, dock.Devices[0]);
                Assert.Equal(new[] { false, true, true }, (await manager.GetDevicesAsync(dock)).Select(d => d.IsDocked));
                Assert.Same(dock.Devices[0], device);

                // With true, UnDockAllAsync also disconnects the dock.
                await manager.UnDockAllAsync(dock, true);

                Assert.False((await manager.DiscoverDocksAsync()).Single().ChosenNetworkEntry.IsConnected);
                dock = await Connect(manager);
                // After reconnecting, nothing is docked or busy.
                Assert.All(dock.Devices, d => Assert.False(d.IsDocked || d.IsBusy));
                var profile = manager.GetAllDockProfiles(dock).Single();
                Assert.False(profile.IsUnDocking);
                // Undocking left the profile with IsUnDocking false and auto dock off, although
                // auto connect was turned on above.
                Assert.False(profile.IsEnabledAutoDock);
            }
        }
    }
}
