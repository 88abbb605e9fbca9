using System.Collections.Generic;
using System.Linq;

namespace DockingManager
{
    public class UsbDeviceEqualityComparer : IEqualityComparer<UsbDevice>
    {
        public bool Equals(UsbDevice x, UsbDevice y)
        {
            if (string.IsNullOrWhiteSpace(x.PortName) || string.IsNullOrWhiteSpace(y.PortName) || 
                !x.PortName.Contains(':') || !y.PortName.Contains(':'))
            {
                return false;
            }
            return x.PortName.Substring(0, x.PortName.IndexOf(':')).Equals(y.PortName.Substring(0, y.PortName.IndexOf(':')));
        }

        public int GetHashCode(UsbDevice obj)
        {
            return string.IsNullOrWhiteSpace(obj.PortName) || !obj.PortName.Contains(':') ? 0 : obj.PortName.Substring(0, obj.PortName.IndexOf(':')).GetHashCode();
        }
    }
}
