// Stand-in for Bentley.EC.Presentation.Navigation.NavNode (EC presentation framework): a node of an EC navigation tree,
// usually standing for one instance; it is the display item that commands and menus are asked for.
using Bentley.EC.AbstractUI;

namespace Bentley.EC.Presentation.Navigation
{
    public class NavNode : AUIDisplayItem
    {
        public NavNode(AUIDisplayItemKey key) : base(key) { }

        /// <summary>A node keyed by type system, schema, class and id (both keys).</summary>
        public NavNode(string typeSystem, string schemaName, string className, string id)
            : base(new AUIDisplayItemKey(typeSystem, schemaName, className, id))
        {
            Key = new Bentley.ECSystem.ECTypedKey(typeSystem, schemaName, className, id);
        }

        public bool HasChildren { get; set; }
        /// <summary>The key of the instance the node stands for.</summary>
        public new Bentley.ECSystem.ECTypedKey Key { get; set; }
        public string ExpandedImageID { get; set; }
        public string CollapsedImageID { get; set; }
    }
}
