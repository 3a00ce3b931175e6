// Joins 001_DesignExplorer to the host: MicroStation's Explorer shows a navigator tree for each provider it holds, and
// its quick property panel asks its parent to resize. The host stand-in holds one provider over the active design file
// (file > models > elements) and prints what its tree hands to it as selection handler. "host explorer" prints its tree
// (the selection kept), "host explorer select|deselect PATH" selects or deselects a node (path as printed), "host
// explorer clear" clears the selection, "host explorer resize W H" hands a resize request through a
// QuickPropertyParentPanel to its parent.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Bentley.DesignExplorer;
using Bentley.UI.Controls.WinForms.GroupPanel;
using HostStandIn;

namespace Host.Joins
{
    public class DesignFileTreeProvider : AbstractTreeProvider, IChildHandler, IDomainObjectHandler, IDisplayNameHandler, ISelectionHandler
    {
        static void Handed(string what, List<NavigatorNode> nodes) =>
            Session.Out.WriteLine($"provider handed {what}: " + string.Join(", ", nodes.Select(n => n.PathName + n.Name)));

        public void AddToSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn) => Handed("add", navigatorNodesIn);
        public void RemoveFromSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn) => Handed("remove", navigatorNodesIn);
        public void ClearSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn) => Handed("clear", navigatorNodesIn);

        public override object Application => null;
        public override string Name => "DesignFile";
        public override NavigatorNode CreateRoot() => new NavigatorNode(this, null, System.IO.Path.GetFileName(Session.ActiveFile.Path), Session.ActiveFile);

        public bool CanHaveChildren(NavigatorNode nodeIn) => !(nodeIn.Tag is ElementRecord);

        public List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn) =>
            nodeIn.Tag is DesignFile file ? file.Models.Select(m => new NavigatorNode(this, nodeIn, m.Name, m)).ToList()
            : ((ModelRecord)nodeIn.Tag).Elements.Select(e => new NavigatorNode(this, nodeIn, e.Id.ToString(), e)).ToList();

        public object GetDomainObject(NavigatorNode nodeIn) => nodeIn.Tag;

        public string GetDisplayName(NavigatorNode nodeIn) => nodeIn.Tag is ElementRecord e ? $"{e.Type} {e.Id}" : nodeIn.Text;
    }

    public static class DesignExplorerJoin
    {
        static DesignFileTreeProvider provider;

        /// <summary>
        /// The provider and its tree are made on first use and kept afterwards, so the
        /// SelectChanged printer is attached only once.
        /// </summary>
        static NavigatorTree Tree
        {
            get
            {
                if (provider == null)
                {
                    provider = new DesignFileTreeProvider();
                    provider.NavigatorTree.SelectChanged += (s, e) => Session.Out.WriteLine("selected: " +
                        string.Join(", ", provider.NavigatorTree.GetSelectedNavigatorNodes().Select(n => n.PathName + n.Name)));
                }
                return provider.NavigatorTree;
            }
        }

        /// <summary>
        /// Yields the parent first, then its subtree. Each visited node is filled before its
        /// children are read, and because the walk is lazy, a FirstOrDefault lookup stops filling
        /// nodes once it finds a match.
        /// </summary>
        static IEnumerable<NavigatorNode> Walk(NavigatorNode node)
        {
            yield return node;
            node.FillChildren();
            foreach (var child in node.Children.SelectMany(Walk)) yield return child;
        }

        [HostKeyin("host explorer")]
        public static void Show(string unparsed)
        {
            var selected = Tree.GetSelectedNavigatorNodes().Select(n => n.PathName + n.Name).ToList();
            foreach (var node in Walk(Tree.Root))
                Session.Out.WriteLine(new string(' ', 2 * node.PathName.Count(c => c == '\\')) + node.DisplayName + "   [" + node.PathName + node.Name + "]"
                    + (selected.Contains(node.PathName + node.Name) ? " selected" : ""));
        }

        [HostKeyin("host explorer select")]
        public static void Select(string unparsed)
        {
            var node = Walk(Tree.Root).FirstOrDefault(n => n.PathName + n.Name == unparsed.Trim());
            if (node == null) Session.Out.WriteLine("no node " + unparsed);
            else Tree.AddToSelection(new List<NavigatorNode> { node });
        }

        [HostKeyin("host explorer deselect")]
        public static void Deselect(string unparsed)
        {
            var node = Walk(Tree.Root).FirstOrDefault(n => n.PathName + n.Name == unparsed.Trim());
            if (node == null) Session.Out.WriteLine("no node " + unparsed);
            else Tree.RemoveFromSelection(new List<NavigatorNode> { node });
        }

        [HostKeyin("host explorer clear")]
        public static void Clear(string unparsed) => Tree.ClearSelection();

        class HostPanel : IResizableParent
        {
            public Size Size = new Size(200, 100);
            public bool AllowParentResize => true;
            public Size MaximumPossibleSize => new Size(800, 600);
            /// <summary>
            /// Clamps each side to the 800x600 maximum, so a request of 1000 500 leaves the panel
            /// at 800x500.
            /// </summary>
            public void OnParentResizeRequested(Size requested) => Size = new Size(Math.Min(requested.Width, 800), Math.Min(requested.Height, 600));
        }

        [HostKeyin("host explorer resize")]
        public static void Resize(string unparsed)
        {
            var size = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            var parent = new HostPanel();
            using (var panel = new QuickPropertyParentPanel(parent))
                if (panel.AllowParentResize) panel.OnParentResizeRequested(new Size(size[0], size[1]));
            Session.Out.WriteLine($"explorer panel {parent.Size.Width}x{parent.Size.Height}");
        }
    }
}
