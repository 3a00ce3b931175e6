// Stand-in for Bentley.EC.AbstractUI.AUIDisplayItem (EC framework): an item shown in the EC browser (a tree node or a
// grid row): its key, the instance it shows (if any), its parent item and its extended data.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.AbstractUI
{
    public class AUIDisplayItem
    {
        readonly Dictionary<string, object> extendedData = new Dictionary<string, object>();

        public AUIDisplayItem(AUIDisplayItemKey key) { Key = key; }

        public AUIDisplayItemKey Key { get; }
        public IECInstance IECInstance { get; set; }
        public AUIDisplayItem Parent { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public IDictionary<string, object> ExtendedData => extendedData;
        public IDictionary<string, object> ExtendedDataValueSetter => extendedData;

        public override string ToString() => Label ?? Key.ToString();
    }
}
