// Stand-in for BrightIdeasSoftware.OLVGroup (third-party ObjectListView control): a group of rows sharing a group key.
using System.Collections.Generic;

namespace BrightIdeasSoftware
{
    public class OLVGroup
    {
        public OLVGroup(object key, string header) { Key = key; Header = header; }

        public object Key { get; }
        public string Header { get; }
        public bool Collapsed { get; set; }
        public List<object> Contents { get; } = new List<object>();
    }
}
