// Stand-in for System.Management (WMI), which throws NotImplementedException on Mono: the only query
// the code runs, "SELECT * FROM Win32_DiskDrive", is answered with this machine's disks from /sys/block
// (entries with a device, so loop and zram devices are left out).
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string name]
        {
            // An unset name gives null here, unlike System.Management, which throws
            // ManagementException for an unknown property.
            get { object value; return properties.TryGetValue(name, out value) ? value : null; }
            internal set { properties[name] = value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        internal readonly List<ManagementObject> items = new List<ManagementObject>();

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection disks = new ManagementObjectCollection();
            // Queries not naming Win32_DiskDrive give an empty collection here; the real searcher
            // runs any WQL query.
            if (query.IndexOf("Win32_DiskDrive", StringComparison.OrdinalIgnoreCase) < 0 || !Directory.Exists("/sys/block"))
                return disks;
            foreach (string block in Directory.GetDirectories("/sys/block"))
            {
                string device = Path.Combine(block, "device");
                if (!Directory.Exists(device)) continue;
                string name = Path.GetFileName(block);
                ManagementObject disk = new ManagementObject();
                disk["InterfaceType"] = Read(Path.Combine(block, "removable")) == "1" ? "USB" : "SCSI";
                disk["Model"] = Read(Path.Combine(device, "model")) ?? name;
                disk["SerialNumber"] = Read(Path.Combine(block, "serial")) ?? Read(Path.Combine(device, "serial"));
                disk["PNPDeviceID"] = name;
                disk["MediaType"] = "Fixed hard disk media";
                disks.items.Add(disk);
            }
            return disks;
        }

        private static string Read(string file)
        {
            if (!File.Exists(file)) return null;
            string text = File.ReadAllText(file).Trim();
            return text.Length == 0 ? null : text;
        }
    }
}
