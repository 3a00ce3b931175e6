// Stand-in for Bentley.EC.Controls.NavigationTreeControl (EC framework): the tree view of an EC browser tree, with the
// nodes updated from instance changed events.
using System.Collections.Generic;
using Bentley.EC.Presentation.Navigation;

namespace Bentley.EC.Controls
{
    public class NavigationTreeControl
    {
        public bool ShowToolTips { get; set; }
        /// <summary>Whether expanding a node queries its children again.</summary>
        public bool RepopulateTreeNodes { get; set; } = true;
        public bool ClearChildNodesOnCollapse { get; set; } = true;
        /// <summary>The nodes the tree shows.</summary>
        public List<NavNode> Nodes { get; } = new List<NavNode>();
        /// <summary>The number of updates applied to the tree.</summary>
        public int UpdateCount { get; set; }
    }
}
