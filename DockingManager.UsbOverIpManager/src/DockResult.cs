/*
 * Outcome of a dock request: a success flag and the USB devices connected, both set by the
 * constructor.
 */
namespace DockingManager.UsbOverIpManager
{
    public class DockResult
    {
        public bool IsSuccessfull;
        public UsbDevice[] ConnectedDevices;

        public DockResult(bool isSuccessfull, UsbDevice[] connectedDevices)
        {
            IsSuccessfull = isSuccessfull;
            ConnectedDevices = connectedDevices;
        }
    }
}
