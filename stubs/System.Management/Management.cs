// Stand-in for WMI (System.Management), which Mono leaves unimplemented. Only what
// DALRITIX.getUserMAC calls: the Win32_NetworkAdapterConfiguration instances with IPEnabled and
// MacAddress, computed from this machine's network interfaces. Placed beside a program, it loads
// before Mono's own System.Management.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException from the dictionary in this
            // stub, where System.Management throws ManagementException.
            get { return Properties[propertyName]; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            // Only this one class is answered here; the real ManagementClass returns instances of
            // any WMI class rather than throwing NotSupportedException.
            if (!string.Equals(path, "Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(path);
            }
            // one instance an adapter; the loopback interface is no adapter
            return new ManagementObjectCollection(NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(adapter =>
                {
                    var mac = adapter.GetPhysicalAddress().GetAddressBytes();
                    var instance = new ManagementObject();
                    // IPEnabled here only means the interface has a unicast address, not the
                    // TCP/IP binding state the real property reports.
                    instance.Properties["IPEnabled"] = adapter.GetIPProperties().UnicastAddresses.Count > 0;
                    instance.Properties["MacAddress"] = mac.Length == 0 ? null : string.Join(":", mac.Select(b => b.ToString("X2")));
                    return instance;
                }).ToList());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(instances.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator items;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get { return items.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return items.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
                items.Dispose();
            }
        }
    }
}
