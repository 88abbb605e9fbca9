/*
 * Contract that both back ends implement. It covers registering servers by address and port, bulk
 * connect and disconnect, listing servers and devices, and attaching or detaching one device,
 * addressed either by IPAddress or by a UsbServer object.
 */
using System.Net;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders
{
    internal interface IUsbOverIpProvider
    {
        bool AddServer(string address, int port);
        bool RemoveServer(string address, int port);
        bool ConnectAllDevices();
        bool DisconnectAllDevices();
        UsbDevice[] GetDevices(IPAddress dockIp);
        UsbDevice[] GetDevices(UsbServer server);
        UsbServer[] GetServers();
        UsbServer GetServer(IPAddress server);
        bool ConnectDevice(IPAddress serverAddress, UsbDevice device);
        bool ConnectDevice(UsbServer server, UsbDevice device);
        bool DisconnectDevice(IPAddress serverAddress, UsbDevice device);
        bool DisconnectDevice(UsbServer server, UsbDevice device);
        
    }
}
