// A stand-in for WMI (System.Management) on Linux, with only what dbhelp's HardWareInfo calls.
// It answers three classes from this machine: Win32_Processor (ProcessorId, from /proc/cpuinfo),
// Win32_PhysicalMedia (SerialNumber, from /sys/block/*/serial) and
// Win32_NetworkAdapterConfiguration (IPEnabled and MacAddress, from /sys/class/net).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!values.ContainsKey(propertyName)) throw new ManagementException("Not found");
                return new PropertyData(values[propertyName]);
            }
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> values;

        internal ManagementObject(Dictionary<string, object> values)
        {
            this.values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(values); }
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Machine.Instances(path));
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>Takes "SELECT * FROM class" only.</summary>
        public ManagementObjectCollection Get()
        {
            // Only "SELECT * FROM" with one class name is taken here; a WHERE clause or a column
            // list, which WMI's WQL accepts, throws ManagementException in this stub.
            Match m = Regex.Match(queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new ManagementException("Invalid query");
            return new ManagementObjectCollection(Machine.Instances(m.Groups[1].Value));
        }
    }

    internal static class Machine
    {
        // The CPUID leaf 1 EDX bits, in order, as /proc/cpuinfo names them.
        private static readonly string[] EdxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep",
            "mtrr", "pge", "mca", "cmov", "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };

        public static List<ManagementObject> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_processor": return Processors();
                case "win32_physicalmedia": return Disks();
                case "win32_networkadapterconfiguration": return NetworkAdapters();
                // Only these three classes are answered and any other throws, while WMI serves
                // many more classes.
                default: throw new ManagementException("Invalid class");
            }
        }

        private static ManagementObject Item(string name, object value)
        {
            return new ManagementObject(new Dictionary<string, object> { { name, value } });
        }

        private static string Read(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }

        /// <summary>
        /// ProcessorId: on x86 the CPUID leaf 1 EDX and EAX as 16 hex digits, as Windows shows it;
        /// on Arm the main id register (implementer, variant, architecture, part, revision).
        /// </summary>
        private static List<ManagementObject> Processors()
        {
            var cpu = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Trim();
                if (!cpu.ContainsKey(key)) cpu[key] = line.Substring(colon + 1).Trim();
            }
            string id = null;
            if (cpu.ContainsKey("cpu family"))
            {
                int family = int.Parse(cpu["cpu family"]), model = int.Parse(cpu["model"]), stepping = int.Parse(cpu["stepping"]);
                uint eax = (uint)(stepping | (model & 0xF) << 4 | Math.Min(family, 0xF) << 8 | (model >> 4) << 16 | Math.Max(family - 0xF, 0) << 20);
                string[] flags = cpu.ContainsKey("flags") ? cpu["flags"].Split(' ') : new string[0];
                uint edx = 0;
                for (int bit = 0; bit < 32; bit++)
                {
                    if (EdxFlags[bit] != "" && flags.Contains(EdxFlags[bit])) edx |= 1u << bit;
                }
                id = edx.ToString("X8") + eax.ToString("X8");
            }
            else if (cpu.ContainsKey("CPU implementer"))
            {
                Func<string, uint> hex = k => Convert.ToUInt32(cpu[k], 16);
                uint midr = hex("CPU implementer") << 24 | hex("CPU variant") << 20 | 0xFu << 16 | hex("CPU part") << 4 | hex("CPU revision");
                id = midr.ToString("X16");
            }
            // This stub always returns exactly one instance, whatever the machine has, while WMI
            // returns one Win32_Processor per processor.
            return new List<ManagementObject> { Item("ProcessorId", id) };
        }

        private static List<ManagementObject> Disks()
        {
            return Directory.GetDirectories("/sys/block").OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => Read(Path.Combine(d, "serial"))).Where(s => s != "")
                .Select(s => Item("SerialNumber", s)).ToList();
        }

        /// <summary>Every network card but loopback; IPEnabled while it is up.</summary>
        private static List<ManagementObject> NetworkAdapters()
        {
            return Directory.GetDirectories("/sys/class/net").OrderBy(d => d, StringComparer.Ordinal)
                .Where(d => Read(Path.Combine(d, "type")) != "772")
                .Select(d => new ManagementObject(new Dictionary<string, object>
                {
                    { "IPEnabled", Read(Path.Combine(d, "operstate")) == "up" },
                    { "MacAddress", Read(Path.Combine(d, "address")).ToUpperInvariant() },
                })).ToList();
        }
    }
}
