/*
 * Runs one session against a DockingManager: it discovers docks, lists each with its USB devices,
 * and then works only with the first dock found. For that dock it pairs if needed, connects,
 * reloads the dock from the status list, docks all devices, undocks them and prints the stored
 * profiles. Any failed step ends the run with its own exit code: 1 for no dock, 2 for pairing, 3
 * for connecting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DockingManager.Example
{
    /// <summary>
    /// A caller of the library: finds a dock, pairs, connects, docks its USB devices, undocks and shows the profiles.
    /// Usage: DockingManager.Example.exe [passphrase]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Blocks on the async run. A missing argument gives a null passphrase, and GetResult
            // rethrows exceptions without wrapping them.
            return Run(args.FirstOrDefault()).GetAwaiter().GetResult();
        }

        private static async Task<int> Run(string passphrase)
        {
            // The using block disposes the manager on every return and on any exception.
            using (var manager = new DockingManager())
            {
                var docks = await manager.DiscoverDocksAsync();
                Console.WriteLine($"Found {docks.Length} dock(s)");
                foreach (var found in docks)
                {
                    Console.WriteLine($"  {found.Name} [{found.DockId}] secured: {found.ChosenNetworkEntry.IsSecured}");
                    PrintDevices(found.Devices);
                }
                var dock = docks.FirstOrDefault();
                if (dock == null)
                {
                    return 1;
                }

                if (manager.IsPairingNeeded(dock))
                {
                    var method = dock.ChosenNetworkEntry.IsSecured ? PairingMethods.Passphrase : PairingMethods.NoAuthentication;
                    var pairing = manager.BeginPairing(dock, method);
                    // EndPairing is called only when BeginPairing reports PairingStarted; any
                    // other result is taken as the final pairing outcome.
                    var paired = pairing.Result == PairingError.PairingStarted ? manager.EndPairing(pairing.PairingId, passphrase) : pairing.Result;
                    Console.WriteLine($"Pairing with {dock.Name}: {paired}");
                    if (paired != PairingError.Success)
                    {
                        return 2;
                    }
                }

                var connected = await manager.ConnectAsync(dock);
                Console.WriteLine($"Connect to {dock.Name}: {connected.Result}");
                if (connected.Result != DockError.Success)
                {
                    return 3;
                }
                manager.UpdateDockProfile(dock);
                // Replaces the dock with the matching DockId from the refreshed status, and First
                // throws if that dock is no longer listed.
                dock = (await manager.GetDockStatus()).First(d => d.DockId == dock.DockId);
                var adapter = manager.GetNetworkAdapterInfo(dock);
                Console.WriteLine($"Adapter {adapter.Description}: address {adapter.Address}, dock at {adapter.Gateway}");

                var docked = await manager.DockAllAsync(dock);
                Console.WriteLine($"Dock all devices: {docked.Result}");
                PrintDevices(docked.Dock.Devices);

                await manager.UnDockAllAsync(docked.Dock, true);
                // Prints true only when no interface from GetAllNetworkInterfaces has a non-null
                // Address.
                Console.WriteLine($"Undocked all devices and disconnected: {!manager.GetAllNetworkInterfaces().Any(a => a.Address != null)}");

                foreach (var profile in manager.GetAllDockProfiles())
                {
                    Console.WriteLine($"Profile \"{profile.ProfileName}\": dock {profile.DockName} [{profile.DockId}], auto-dock {profile.IsEnabledAutoDock}, rank {profile.Rank}");
                }
                return 0;
            }
        }

        private static void PrintDevices(UsbDevice[] devices)
        {
            // A null device array is treated as empty.
            foreach (var device in devices ?? new UsbDevice[0])
            {
                // IsDocked is checked before IsBusy, so a device that is both shows "docked here".
                var state = device.IsDocked ? "docked here" : device.IsBusy ? "busy" : "free";
                var port = device.PortName == null ? string.Empty : " at " + device.PortName;
                Console.WriteLine($"    {device.DeviceName}{port}: {state}");
            }
        }
    }
}
