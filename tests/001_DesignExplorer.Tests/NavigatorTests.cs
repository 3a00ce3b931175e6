/*
 * Checks the navigator tree as a provider's handler interfaces drive it. The tree is a fixed
 * two-level hierarchy that is filled only on request. Selection matches nodes by path, or by the
 * provider's ID when it has an ID handler, and reports each change both to the tree's events and
 * to the provider's selection handler. A quick-property panel passes resize requests and size
 * limits through to its parent. Each test builds its own provider, so the tests share no tree or
 * selection state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Bentley.DesignExplorer;
using Bentley.ECObjects.Instance;
using Bentley.UI.Controls.WinForms.GroupPanel;
using Xunit;

public class NavigatorTests
{
    // a provider over a fixed hierarchy: "a" has children "b" and "c"
    class Provider : AbstractTreeProvider, IChildHandler, ISelectionHandler, IPropertyGenerator, IDisplayNameHandler
    {
        /// <summary>
        /// Each selection call the tree hands to the provider is logged as "verb count". A test can
        /// then see which calls reached the handler and with how many nodes, even when the tree
        /// itself merged duplicates.
        /// </summary>
        public List<string> Handed = new List<string>();
        public override object Application => null;
        public override string Name => "test";
        /// <summary>
        /// The root "a" has a null tag. Its children exist only after FillChildren asks
        /// GetChildren, which is why the root's Children starts out null.
        /// </summary>
        public override NavigatorNode CreateRoot() => new NavigatorNode(this, null, "a", null);
        /// <summary>
        /// Only "a" may have children. DoesAllowChildren follows this, so filling "c" gives an
        /// empty list rather than null.
        /// </summary>
        public bool CanHaveChildren(NavigatorNode n) => n.Name == "a";
        /// <summary>
        /// Each call builds new node objects, tagged 1 and 2. Selection therefore can't rely on
        /// object identity to recognise a node.
        /// </summary>
        public List<NavigatorNode> GetChildren(NavigatorNode n, ChildrenType t) =>
            new List<NavigatorNode> { new NavigatorNode(this, n, "b", 1), new NavigatorNode(this, n, "c", 2) };
        public void ClearSelection(NavigatorTree t, List<NavigatorNode> n) => Handed.Add("clear " + n.Count);
        public void AddToSelection(NavigatorTree t, List<NavigatorNode> n) => Handed.Add("add " + n.Count);
        public void RemoveFromSelection(NavigatorTree t, List<NavigatorNode> n) => Handed.Add("remove " + n.Count);
        public ECInstanceList GetPropertyList(NavigatorNode n) => new ECInstanceList();
        /// <summary>
        /// Only a node without a parent, here the root, passes its children's properties through.
        /// </summary>
        public bool PassesThruChildrenProperties(NavigatorNode n) => n.Parent == null;
        /// <summary>
        /// Display names are the node texts in upper case, so "c" shows as "C".
        /// </summary>
        public string GetDisplayName(NavigatorNode n) => n.Text.ToUpper();
    }

    /// <summary>
    /// With an ID handler the provider's IDs decide node equality, so nodes with the same tag are
    /// the same node whatever their names.
    /// </summary>
    class IdProvider : Provider, IGetIDHandler
    {
        /// <summary>
        /// A tag of 1 gives the ID "1"; a null tag gives a null ID.
        /// </summary>
        public string GetID(NavigatorNode n) => n.Tag?.ToString();
    }

    [Fact]
    public void TreeIsBuiltFromTheProvidersHandlers()
    {
        var provider = new Provider();
        var root = provider.NavigatorTree.Root;
        Assert.Null(root.Children);
        root.FillChildren();
        var c = root.Children[1];
        // The child's path name is its parent's name followed by a backslash.
        Assert.Equal("a\\", c.PathName);
        Assert.Equal("c", c.Name);
        Assert.Equal("C", c.DisplayName);
        Assert.True(root.PassesThruChildrenProperties);
        Assert.False(c.PassesThruChildrenProperties);
        Assert.NotNull(c.PropertyList);
        Assert.Null(c.DomainObject);
        c.FillChildren();
        Assert.Empty(c.Children);
        Assert.True(provider.DoesAllowChildren(root));
        Assert.False(provider.DoesAllowChildren(c));
    }

    [Fact]
    public void SelectionComparesNodesThroughTheProviderAndRaisesEvents()
    {
        var provider = new Provider();
        var tree = provider.NavigatorTree;
        // Events are recorded from before the root is read. The first "refresh" therefore comes
        // from reading or filling the root, ahead of any selection change.
        var events = new List<string>();
        tree.SelectChanging += (s, e) => events.Add("changing");
        tree.SelectAdd += (s, e) => events.Add("add");
        tree.SelectRemove += (s, e) => events.Add("remove");
        tree.SelectChanged += (s, e) => events.Add("changed " + tree.GetSelectedNavigatorNodes().Count);
        tree.RefreshTree += (s, e) => events.Add("refresh");
        var root = tree.Root;
        root.FillChildren();

        // a second node object for the same path is the same node
        tree.AddToSelection(new List<NavigatorNode> { root.Children[0], new NavigatorNode(provider, root, "b", 9) });
        // Both nodes reached the provider ("add 2"), but the tree kept one because both have the
        // path "a\b".
        Assert.Single(tree.GetSelectedNavigatorNodes());
        tree.RemoveFromSelection(new List<NavigatorNode> { new NavigatorNode(provider, root, "b", 9) });
        Assert.Empty(tree.GetSelectedNavigatorNodes());
        tree.AddToSelection(new List<NavigatorNode> { root.Children[1] });
        // Reload empties the selection while raising only "refresh": no changing or remove event
        // fires, and the provider gets no clear call.
        tree.Reload();
        Assert.Empty(tree.GetSelectedNavigatorNodes());
        Assert.Equal(new[] { "refresh", "changing", "add", "changed 1", "changing", "remove", "changed 0", "changing", "add", "changed 1", "refresh" }, events);
        Assert.Equal(new[] { "add 2", "remove 1", "add 1" }, provider.Handed);
    }

    [Fact]
    public void IdHandlerDecidesNodeEquality()
    {
        var provider = new IdProvider();
        var tree = provider.NavigatorTree;
        // Both nodes are tagged 1, so "y" counts as "x" and only the first is kept.
        tree.AddToSelection(new List<NavigatorNode> { new NavigatorNode(provider, null, "x", 1), new NavigatorNode(provider, null, "y", 1) });
        // Tag 2 gives another ID, so a second node named "x" joins the selection.
        tree.AddToSelection(new List<NavigatorNode> { new NavigatorNode(provider, null, "x", 2) });
        Assert.Equal(new[] { "x", "x" }, tree.GetSelectedNavigatorNodes().Select(n => n.Name));
        // nodes of another provider are never equal
        tree.RemoveFromSelection(new List<NavigatorNode> { new NavigatorNode(new IdProvider(), null, "x", 1) });
        // The removal matched neither node, so both stay selected.
        Assert.Equal(2, tree.GetSelectedNavigatorNodes().Count);
    }

    /// <summary>
    /// Records the last size the panel requested and reports a fixed maximum of 5 by 6.
    /// </summary>
    class Parent : IResizableParent
    {
        public Size Requested;
        public bool AllowParentResize => true;
        public Size MaximumPossibleSize => new Size(5, 6);
        public void OnParentResizeRequested(Size s) => Requested = s;
    }

    [Fact]
    public void QuickPropertyPanelHandsResizeToItsParent()
    {
        var parent = new Parent();
        // The panel answers AllowParentResize and MaximumPossibleSize from the parent it was built
        // with, and forwards resize requests to it.
        using (var panel = new QuickPropertyParentPanel(parent))
        {
            panel.OnParentResizeRequested(new Size(30, 40));
            Assert.Equal(new Size(30, 40), parent.Requested);
            Assert.Equal(new Size(5, 6), panel.MaximumPossibleSize);
            Assert.True(panel.AllowParentResize);
        }
    }
}
