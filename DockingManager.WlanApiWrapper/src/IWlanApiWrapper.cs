/*
 * Declares the Wi-Fi wrapper contract. Callers start and stop a soft access point from an SSID,
 * passphrase and beacon bytes, read the hosted network state and connected peers, and receive
 * scan, connect and disconnect events. Implementers must be disposed.
 */
using System;
using DockingManager.WlanApiWrapper.EventArgs;
using DockingManager.WlanApiWrapper.PInvokes;

namespace DockingManager.WlanApiWrapper
{
    public interface IWlanApiWrapper : IDisposable
    {
        NetworkEntry[] ConnectedPeers { get; }

        void StartSoftAp(string ssid, string passphrase, byte[] beaconInfo);

        void StopSoftAp();

        bool Initialize();

        WlanHostedNetworkState HostedNetworkState { get; }

        event EventHandler<ScanCompletedEventArgs> ScanCompleted;

        event EventHandler<ConnectedEventArgs> Connected;

        event EventHandler<DisconnectedEventArgs> Disconnected;
    }
}
