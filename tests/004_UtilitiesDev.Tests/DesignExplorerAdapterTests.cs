/*
 * Tests for the Design Explorer adapter. They check that the adapter's view, content,
 * tree-supplier and element-locator extensions are registered. The view provider lays out a
 * property pane, or a flexible grid filled through the tree provider manager's grid event when the
 * special-grid flag is set. The content provider returns the properties of the selected nodes, and
 * selecting in the tree updates the browser's command items. All of them use the static tree,
 * connection and Item helper declared in ECUISupportTests, whose static constructor opens the
 * connection first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bentley.Collections;
using Bentley.DesignExplorer;
using Bentley.EC.AbstractUI;
using Bentley.ECObjects.Instance;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECUISupport;
using Bentley.ECUISupport.DesignExplorerAdapter;
using Xunit;

public partial class ECUISupportTests
{
    [Fact]
    public void DesignExplorerAdapterRegistersItsExtensionsAndLaysOutTheView()
    {
        // Registering the tree with the provider manager lets the adapter reach it; the same
        // instance is later compared with the grid event's sender.
        TreeProviderManager.GetInstance().AddProvider(tree);
        // Each adapter type must appear among the implementations registered for its own base
        // type.
        foreach (var type in new[] { typeof(ViewProviderAdapter), typeof(ContentProviderAdapter), typeof(DEATreeSupplier), typeof(AdapterElementLocator) })
            Assert.Contains(type, ExtensionDirectory.GetImplementationsOf(type.BaseType));
        Assert.Equal(ConnectionState.Connected, RepositoryConnectionServiceFactory.GetService().GetState(connection, null));

        var view = new ECView();
        // Without the special-grid flag, the view gets a Properties group shown as a
        // composed-instance property pane.
        new ViewProviderAdapter().GetView(connection, view, (NavNode)Item(1), null, ExtendedParameters.Create());
        Assert.Equal("Propertypane_For_ComposedInstances", view.ContentGroups.Single(g => g.Name == "Properties").DisplayType);

        // The handler checks that the event comes from the registered tree, then supplies one
        // column, Length, and one Pipe instance for the grid.
        CollectECGridItemsEventHandler handler = (sender, e) =>
        {
            Assert.Same(tree, sender);
            e.ColumnsToShowInTheGrid.Add(new FieldDisplayInfo("Length"));
            e.InstancesToShowInTheGrid.Add(new ECClass("Pipe").CreateInstance());
        };
        TreeProviderManager.GetInstance().CollectECGridItemsEvent += handler;
        // The handler is removed in finally so it cannot fire in other tests that share the static
        // manager.
        try
        {
            var grid = ExtendedParameters.Create();
            // Setting the special-grid flag switches GetView to a single FlexibleGrid group whose
            // one column comes from the event handler.
            NamedValueAccessor<SupportsSpecialGridViewAccessor, bool>.SetIn(grid, true);
            new ViewProviderAdapter().GetView(connection, view, (NavNode)Item(1), null, grid);
            Assert.Equal("FlexibleGrid", view.ContentGroups.Single().DisplayType);
            Assert.Equal("Length", view.ContentGroups.Single().FieldDisplayInfos.Single().FieldName);
        }
        finally { TreeProviderManager.GetInstance().CollectECGridItemsEvent -= handler; }
    }

    [Fact]
    public void ContentProviderAdapterGivesThePropertiesOfTheSelectedNodes()
    {
        var group = new ContentGroup { Name = "Properties", DisplayType = "Propertypane_For_ComposedInstances" };
        var containers = new List<Bentley.EC.Presentation.Content.ContentProviderPageableContainer>();
        // The multi-selection list holds items 1 and 2, so two lists come back even though node 1
        // is the node passed.
        var selected = ExtendedParameters.Create("MultiSelectionSelectedItems", new List<AUIDisplayItem> { Item(1), Item(2) });
        Assert.Equal(2, new ContentProviderAdapter().GetContents(connection, containers, group, (NavNode)Item(1), 5, selected));
        // In the design parsed by the static constructor, element 1 is a Line and element 2 a
        // TableEntry, so the class names follow the selection order.
        Assert.Equal(new[] { "Line", "TableEntry" }, containers.Single().Cast<ECInstanceList>().Select(l => l.Single().ClassDefinition.Name));
        // Renaming the group away from Properties makes the provider return no contents.
        group.Name = "Other";
        Assert.Equal(0, new ContentProviderAdapter().GetContents(connection, containers, group, (NavNode)Item(1), 5, null));
    }

    [Fact]
    public void SelectingNodesInTheDesignExplorerTreeRaisesTheBrowserSelection()
    {
        // Creating the tree definition ties it to the navigator tree; selecting the root's first
        // child must then give every command item a displayItem argument.
        using (var definition = new DEATreeDefinition("Model", connection, new Panel(), tree.NavigatorTree, ExtendedParameters.Create()))
        {
            // The display item is cleared first, so the later check only passes if the selection
            // supplied a new one.
            MSAUICommandManagerExtension.ClearDisplayItem();
            tree.NavigatorTree.Reload();
            tree.NavigatorTree.Root.FillChildren();
            tree.NavigatorTree.AddToSelection(new List<NavigatorNode> { tree.NavigatorTree.Root.Children[0] });
            Assert.All(MSAUICommandManagerExtension.CommandItems, i => Assert.True(i.CommandArgs.ContainsKey("displayItem")));
        }
    }
}
