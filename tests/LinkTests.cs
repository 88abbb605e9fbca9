/*
 * Pairing, connection, disconnection and adapter-information tests run against a simulated air
 * holding one open and one secured dock. WriteAir writes this air fresh at the start of each test.
 * Each test finds docks by name through Find, pairs them through Pair, which checks the
 * BeginPairing/EndPairing handshake, and then connects or disconnects through DockingManager. A
 * wrong passphrase still pairs successfully; it is rejected only on connect, which also drops the
 * pairing. The last test drives the same flow through LinkManager.LinkManager, which addresses
 * docks by name or id string instead of DockStation objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace DockingManager.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Same bytes as the BSSIDs below, so these docks report the unique ids 00:03:7F:01:01:01
        /// and 00:03:7F:02:02:02.
        /// </summary>
        private static readonly byte[] OpenId = { 0, 3, 0x7F, 1, 1, 1 };
        private static readonly byte[] SecuredId = { 0, 3, 0x7F, 2, 2, 2 };

        private static void WriteAir()
        {
            // Only "right-key" lets a paired secured dock connect, as the wrong-key test shows.
            new Air()
                .Bss("OpenDock", "00:03:7f:01:01:01", 60480, null, Air.DockIe(2, "Open Dock", OpenId, Air.Slot(0x045e, 0x00cb)))
                .Bss("SecuredDock", "00:03:7f:02:02:02", 60480, "right-key", Air.DockIe(2, "Secured Dock", SecuredId))
                .Server()
                .Write();
        }

        private static async Task<DockStation> Find(DockingManager manager, string name)
        {
            // Discovers afresh on each call, so state such as IsConnected is read from a new scan
            // rather than from a DockStation obtained earlier.
            return (await manager.DiscoverDocksAsync()).Single(d => d.Name == name);
        }

        private static PairingError Pair(DockingManager manager, DockStation dock, PairingMethods method, string passphrase)
        {
            // BeginPairing must report PairingStarted, and InputNeeded must be true exactly when a
            // passphrase is supplied. NoAuthentication calls therefore pass null, and Passphrase
            // calls pass a string, even an empty one.
            var pairing = manager.BeginPairing(dock, method);
            Assert.Equal(PairingError.PairingStarted, pairing.Result);
            Assert.Equal(passphrase != null, pairing.InputNeeded);
            // The pairing id from BeginPairing ties EndPairing to this handshake; its PairingError
            // is what the callers assert on.
            return manager.EndPairing(pairing.PairingId, passphrase);
        }

        [Fact]
        public async Task PairOpenDockCreatesTheProfile()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Find(manager, "Open Dock");
                Assert.True(manager.IsPairingNeeded(dock));

                Assert.Equal(PairingError.Success, Pair(manager, dock, PairingMethods.NoAuthentication, null));

                // Once paired, the dock needs no pairing, and a second BeginPairing is refused
                // with NoPairingIsNeeded instead of starting.
                Assert.False(manager.IsPairingNeeded(dock));
                Assert.Equal(PairingError.NoPairingIsNeeded, manager.BeginPairing(dock, PairingMethods.NoAuthentication).Result);
            }
        }

        [Fact]
        public async Task PairSecuredDockWithPassphraseThenConnect()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Find(manager, "Secured Dock");
                // Connecting before any pairing fails with PairingIsNeeded.
                Assert.Equal(DockError.PairingIsNeeded, (await manager.ConnectAsync(dock)).Result);

                Assert.Equal(PairingError.Success, Pair(manager, dock, PairingMethods.Passphrase, "right-key"));
                var result = await manager.ConnectAsync(dock);

                Assert.Equal(DockError.Success, result.Result);
                // Connection state is checked on a rediscovered dock.
                Assert.True((await Find(manager, "Secured Dock")).ChosenNetworkEntry.IsConnected);
            }
        }

        [Fact]
        public async Task PairingErrors()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var secured = await Find(manager, "Secured Dock");
                var open = await Find(manager, "Open Dock");

                // Begin succeeds and asks for input, but an empty passphrase makes EndPairing
                // return InvalidPairingMethod.
                Assert.Equal(PairingError.InvalidPairingMethod, Pair(manager, secured, PairingMethods.Passphrase, ""));
                // An id that no BeginPairing handed out is rejected.
                Assert.Equal(PairingError.InvalidPairingId, manager.EndPairing(12345, "right-key"));
                // Passphrase pairing is refused up front for an open dock.
                Assert.Equal(PairingError.InvalidPairingMethod, manager.BeginPairing(open, PairingMethods.Passphrase).Result);
                // None of the failures above left the secured dock paired.
                Assert.True(manager.IsPairingNeeded(secured));
            }
        }

        [Fact]
        public async Task ConnectWithWrongKeyIsInvalidPairingAndDeletesTheProfile()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Find(manager, "Secured Dock");
                // Pairing accepts the wrong key without checking it against the dock.
                Assert.Equal(PairingError.Success, Pair(manager, dock, PairingMethods.Passphrase, "wrong-key"));

                Assert.Equal(DockError.InvalidPairing, (await manager.ConnectAsync(dock)).Result);

                // The failed connect removed the pairing, so the dock needs pairing again.
                Assert.True(manager.IsPairingNeeded(dock));
            }
        }

        [Fact]
        public async Task DisconnectRaisesDisconnectingAndDisconnected()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Find(manager, "Open Dock");
                Pair(manager, dock, PairingMethods.NoAuthentication, null);
                Assert.Equal(DockError.Success, (await manager.ConnectAsync(dock)).Result);
                // Handlers are attached after the connect, so only the disconnect's events are
                // recorded, in the order raised.
                var raised = new List<string>();
                manager.Disconnecting += (s, e) => raised.Add("Disconnecting " + e.DockStation.Name + " " + e.IsLocal);
                manager.Disconnected += (s, e) => raised.Add("Disconnected " + e.DockStation.Name + " " + e.InterfaceId);

                Assert.True(await manager.DisconnectAsync(dock));

                // Disconnecting comes first with IsLocal true, then Disconnected carrying the
                // adapter's interface id.
                Assert.Equal(new[] { "Disconnecting Open Dock True", "Disconnected Open Dock " + Guid.Parse(Air.InterfaceId) }, raised);
                Assert.False((await Find(manager, "Open Dock")).ChosenNetworkEntry.IsConnected);
            }
        }

        [Fact]
        public async Task AdapterInfoOfAConnectedDock()
        {
            WriteAir();
            using (var manager = Air.Manager())
            {
                var dock = await Find(manager, "Open Dock");
                // Before connecting, the adapter has no address for this dock.
                Assert.Null(manager.GetNetworkAdapterInfo(dock).Address);
                Pair(manager, dock, PairingMethods.NoAuthentication, null);
                await manager.ConnectAsync(dock);

                var info = manager.GetNetworkAdapterInfo(dock);

                // After connecting, the address and gateway are the PC and dock addresses set by
                // Air.
                Assert.Equal(IPAddress.Parse(Air.PcIp), info.Address);
                Assert.Equal(IPAddress.Parse(Air.DockIp), info.Gateway);
                Assert.Equal("Test WiGig Adapter", info.Description);
                Assert.True(info.Is11Ad);
                Assert.Equal(System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211, info.NetworkInterfaceType);
                // The only interface listed has the id Air assigns, the same Guid the Disconnected
                // event carries.
                Assert.Equal(Guid.Parse(Air.InterfaceId), manager.GetAllNetworkInterfaces().Single().Id);
            }
        }

        [Fact]
        public async Task LinkManagerPairsConnectsAndDisconnectsByDockIdOrName()
        {
            WriteAir();
            using (var link = new LinkManager.LinkManager())
            {
                // Scanned once; the name and id lookups below find docks without another scan in
                // this test.
                await link.ScanAsync();
                // A name that matches no scanned dock gives DockNotFound.
                Assert.Equal(LinkManager.PairingError.DockNotFound, link.BeginPairing("No Dock", false, LinkManager.PairingMethods.NoAuthentication).Result);
                var pairing = link.BeginPairing("Open Dock", false, LinkManager.PairingMethods.NoAuthentication);
                Assert.Equal(LinkManager.PairingError.Success, link.EndPairing(pairing.PairingId, null));

                Assert.Equal(LinkManager.ConnectError.DockNotFound, (await link.ConnectAsync("00:00:00:00:00:00")).Result);
                // Both handlers signal one countdown of 2, so the wait below passes only if
                // L3Connected reaches each subscriber within five seconds.
                var l3Connected = new System.Threading.CountdownEvent(2);
                link.L3Connected += (s, e) => l3Connected.Signal();
                link.L3Connected += (s, e) => l3Connected.Signal();
                // Addressed by the open dock's unique id in upper-case colon form.
                var connected = await link.ConnectAsync("00:03:7F:01:01:01");

                Assert.Equal(LinkManager.ConnectError.Success, connected.Result);
                Assert.True(l3Connected.Wait(5000));
                Assert.Equal("OpenDock", connected.NetworkEntry.Name);
                // Disconnecting a dock that is not connected returns false instead of throwing.
                Assert.False(await link.DisconnectAsync("Secured Dock", false));
                Assert.True(await link.DisconnectAsync("Open Dock", false));
                // The cached scan results already show the dock as disconnected.
                Assert.False(link.GetCachedScanResults().Single(d => d.Name == "Open Dock").ChosenNetworkEntry.IsConnected);
            }
        }
    }
}
