/*
 * Builds a line-based description of a fake wireless setup: one interface line from the
 * constructor, then bss, server and device lines added by chained calls. Write saves it to a new
 * temp file and publishes the path in DOCKING_AIR_FILE. Static helpers produce the hex element
 * strings for bss lines and a DockingManager with redirected profile storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DockingManager.Tests
{
    /// <summary>
    /// Writes an air file for the native stand-ins and points DOCKING_AIR_FILE at it.
    /// </summary>
    internal class Air
    {
        public const string InterfaceId = "{6f1c5e4a-1b2c-4d3e-8f90-a1b2c3d4e5f6}";
        public const string PcIp = "127.0.0.2";
        public const string DockIp = "127.0.0.1";

        private readonly List<string> _lines = new List<string>();

        /// <param name="pcIp">0.0.0.0: the connected adapter has no address yet; the same for the dock's.</param>
        public Air(string pcIp = PcIp, string dockIp = DockIp)
        {
            // The adapter description contains spaces, so it goes last on the line.
            _lines.Add($"interface {InterfaceId} {pcIp} {dockIp} Test WiGig Adapter");
        }

        public Air Bss(string ssid, string bssid, int frequency, string key, string ies)
        {
            // A null key is written as open, any other key as key: followed by the key; ies is a
            // hex string such as DockIe returns.
            _lines.Add($"bss {ssid} {bssid} {frequency} {(key == null ? "open" : "key:" + key)} {ies}");
            return this;
        }

        public Air Server(string ip = DockIp)
        {
            _lines.Add($"server {ip} DOCK-USB SX-DS-4000U 00:80:92:11:22:33");
            return this;
        }

        public Air Device(string port, ushort vid, ushort pid, string holder, string name)
        {
            // VID and PID are written as four hex digits, so 0x0BDA becomes 0bda. A port of 2:1
            // gives 2 as the field after the fixed 3.
            _lines.Add($"device {port} {vid:x4} {pid:x4} 3 {port.Split(':')[0]} {holder} {name}");
            return this;
        }

        /// <summary>Writes the file and returns its path; each call is a new file, so the stand-ins start afresh.</summary>
        public string Write()
        {
            var path = Path.Combine(Path.GetTempPath(), "air-" + Guid.NewGuid() + ".txt");
            File.WriteAllLines(path, _lines);
            // The variable is process-wide, so the most recent Write decides which file every
            // reader in the process sees.
            Environment.SetEnvironmentVariable("DOCKING_AIR_FILE", path);
            return path;
        }

        /// <summary>The dock vendor element: version 1 is the old layout, above 1 the new one.</summary>
        public static string DockIe(int version, string name, byte[] uniqueId, params DockDevicesInfo[] devices)
        {
            var body = new List<byte>();
            // The new layout has 8 device slots and the old one 4; each slot takes 9 bytes (2 VID,
            // 2 PID, 1 CID, 4 holder).
            var slots = version > 1 ? 8 : 4;
            if (version > 1)
            {
                body.AddRange(Fixed("2.1", 16));
            }
            body.AddRange(Fixed(name, 32));
            if (version > 1)
            {
                body.AddRange(new byte[] { 0x20, 0x7d, 0x21, 0x7d });
            }
            body.AddRange(uniqueId);
            for (var i = 0; i < slots; i++)
            {
                // Missing slots are filled with zeros, keeping the body length fixed for each
                // version.
                var d = i < devices.Length ? devices[i] : new DockDevicesInfo { InUseByWhom = new byte[4] };
                body.AddRange(BitConverter.GetBytes(d.Vid));
                body.AddRange(BitConverter.GetBytes(d.Pid));
                body.Add(d.Cid);
                body.AddRange(d.InUseByWhom);
            }
            // The length byte counts the six bytes after it plus the body. For example, version 2
            // with an 8-byte id has a body of 16+32+4+8+72 = 132, so the length is 138.
            var ie = new List<byte> { 0xDD, (byte)(6 + body.Count), 0x00, 0x03, 0x7F, 0x05, 0x01, (byte)version };
            ie.AddRange(body);
            // The SSID element comes first, and both are joined as one hex string.
            return SsidIe(name) + Hex(ie);
        }

        public static string SsidIe(string ssid)
        {
            // Element id 0, then the length taken from the string length, which equals the byte
            // count only for ASCII.
            return Hex(new[] { (byte)0, (byte)ssid.Length }.Concat(Encoding.ASCII.GetBytes(ssid)));
        }

        public static DockDevicesInfo Slot(ushort vid, ushort pid, string holder = "0.0.0.0", byte cid = 3)
        {
            // An IPv4 holder gives the 4 bytes a slot expects.
            return new DockDevicesInfo { Vid = vid, Pid = pid, Cid = cid, InUseByWhom = System.Net.IPAddress.Parse(holder).GetAddressBytes() };
        }

        private static byte[] Fixed(string text, int size)
        {
            var bytes = new byte[size];
            // Throws if text is longer than size; the unused tail stays zero.
            Encoding.ASCII.GetBytes(text, 0, text.Length, bytes, 0);
            return bytes;
        }

        private static string Hex(IEnumerable<byte> bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        /// <summary>A facade whose profiles are kept in a file of the test's own.</summary>
        public static DockingManager Manager(string profilesPath = null)
        {
            var manager = new DockingManager();
            // Reads the private field by name; if it is renamed, GetField returns null and this
            // line throws.
            var profileManager = (ProfileManager.ProfileManager)typeof(DockingManager)
                .GetField("_profileManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            profileManager.FilePathProfilesStorage = profilesPath ?? Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid() + ".dat");
            return manager;
        }
    }
}
