// Stand-in for System.Management (WMI is not implemented under Mono): the searcher answers no objects.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public List<ManagementObject> Get()
        {
            return new List<ManagementObject>();
        }
    }

    public class ManagementObject
    {
        public object this[string propertyName]
        {
            get { return null; }
        }
    }
}
