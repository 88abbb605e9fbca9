/*
 * Orders device names so that any containing "displaylink", in any case, come first. Those names
 * all rank as equal among themselves; all other names sort case-insensitively. Neither argument
 * may be null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DockingManager
{
    public class UsbDeviceNameComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x.ToLower().Contains("displaylink") && y.ToLower().Contains("displaylink"))
            {
                return 0;
            }
            if (x.ToLower().Contains("displaylink") && !y.ToLower().Contains("displaylink"))
            {
                return -1;
            }
            if (!x.ToLower().Contains("displaylink") && y.ToLower().Contains("displaylink"))
            {
                return 1;
            }

            // Reached only when neither name contains "displaylink".
            return new CaseInsensitiveComparer().Compare(x, y);
        }
    }
}
