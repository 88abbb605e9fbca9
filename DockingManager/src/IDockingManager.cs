using System;
using System.Threading.Tasks;

namespace DockingManager
{
    /// <summary>
    /// No access modifier, so this interface is internal to the assembly.
    /// </summary>
    interface IDockingManager : IDisposable
    {
        /// <summary>
        /// Pairs with EndPairing, which takes the PairingId from this result together with any
        /// input data.
        /// </summary>
        PairingResult BeginPairing(DockStation dock, PairingMethods method);

        Task<DockResult> ConnectAsync(DockStation dock);
        /// <summary>
        /// Overloads build a profile from nothing, from a dock station or from an existing profile.
        /// </summary>
        Profile CreateDockProfile();
        Profile CreateDockProfile(DockStation dockStation);
        Profile CreateDockProfile(Profile profile);
        Task<bool> DisconnectAsync(DockStation dock);

        /// <summary>
        /// Retrives all the Docks.
        /// </summary>
        /// <returns>An array containing all the docking stations.</returns>
        Task<DockStation[]> DiscoverDocksAsync();

        /// <summary>
        /// Retrieves a list of USB devices attached to the dock.
        /// </summary>
        /// <param name="dock">The dock to query.</param>
        /// <returns>A list of UsbDevices of the USB devices attached to the dock.</returns>
        Task<UsbDevice[]> GetDevicesAsync(DockStation dock);
        Task<DockResult> DockAllAsync(DockStation dock);

        /// <summary>
        /// Connects a dock to a USB device.
        /// </summary>
        /// <param name="dock">The dock to conect.</param>
        /// <param name="device">The USB device to connect.</param>
        /// <returns>Returns DockError.Success if the method succeeds, DockError.DockingError
        /// if the method failed and DockError.NoUsbServerFound if the usb server was not found.</returns>
        Task<DockResult> DockToDeviceAsync(DockStation dock, UsbDevice device);
        Task<DockResult> DockToDevicesAsync(DockStation dock, UsbDevice[] devices);
        /// <summary>
        /// Reports through PairingError, not DockError, the same enum BeginPairing returns in its
        /// result.
        /// </summary>
        PairingError EndPairing(ulong pairingId, object data);
        NetworkAdapterInfo GetNetworkAdapterInfo(DockStation dock);

        /// <summary>
        /// Retrieves all the profiles of docks that were stored.
        /// </summary>
        /// <returns>An array containing all the docks.</returns>
        Profile[] GetAllDockProfiles();
        Profile[] GetAllDockProfiles(DockStation dockStation);
        Profile GetDockProfile(DockStation dockStation);
        bool IsPairingNeeded(DockStation dock);

        /// <summary>
        /// Removes a dock from the storage.
        /// </summary>
        /// <param name="profile">The dock to remove.</param>
        void RemoveDockProfile(Profile profile);
        /// <summary>
        /// Removes by profile id, as the Profile overload does by profile.
        /// </summary>
        void RemoveDockProfile(Guid id);

        /// <summary>
        /// Undocks all the usb devices from the connected docking station.
        /// </summary>
        /// <param name="dock">The docking station to undock from</param>
        Task<DockStation> UnDockAllAsync(DockStation dock, bool disconnetWiFi = false);
        
        /// <summary>
        /// Disconnects a dock from a USB device.
        /// </summary>
        /// <param name="dock">The dock to disconnect.</param>
        /// <param name="device">The USB device to disconnect.</param>
        Task<UsbDevice> UnDockFromDeviceAsync(DockStation dock, UsbDevice device);
        
        /// <summary>
        /// Insert or update a dock to the storage.
        /// </summary>
        /// <param name="dockStation"></param>
        Profile UpdateDockProfile(DockStation dockStation);
        Profile UpdateDockProfile(Profile profile);
        /// <summary>
        /// Unlike the single-item overloads, the list form returns no stored Profile.
        /// </summary>
        void UpdateDockProfile(System.Collections.Generic.List<Profile> list);

        /// <summary>
        /// Each auto-connect and hot-plug setter has both a DockStation and a Profile overload,
        /// selecting the same stored profile.
        /// </summary>
        void UpdateDockProfileEnableAutoConnect(DockStation dockStation, bool isEnabledAutoConnect);
        void UpdateDockProfileEnableAutoConnect(Profile profile, bool isEnabledAutoConnect);
        void UpdateDockProfileEnableHotPlug(Profile profile, bool isEnabledHotPlug);
        void UpdateDockProfileEnableHotPlug(DockStation dockStation, bool isEnabledHotPlug);
    }
}
