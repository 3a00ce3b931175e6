/*
 * Tests for the ECUISupport commands and services around a model tree. They cover the element
 * display commands on selected items, filtering of those commands by feature aspects, the display
 * settings form and its XML file, and the details pane toolbar. They also cover the Delete
 * command, the element locator, and the browser's selection and help events. A static constructor
 * builds the shared state once: a settings folder under the temp path, a design with a Line (id 1)
 * and a TableEntry (id 2), the tree connection and the single CommandExecutor. Item wraps an
 * element in a NavNode for commands and events, and Command looks up a current command item by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.Collections;
using Bentley.DesignExplorer;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.ECUISupport;
using Bentley.ECUISupport.DesignExplorerAdapter;
using Bentley.Internal.MicroStation.Elements;
using Bentley.PowerPlatform;
using Bentley.Ustn.Element;
using HostStandIn;
using Xunit;

public partial class ECUISupportTests
{
    /// <summary>
    /// Minimal tree provider. Its root wraps the active model, and any node's children are every
    /// element of that model. An element node's domain object is the Element built from its record,
    /// and its property list is one empty instance of a class named after the element's type.
    /// </summary>
    class ModelTree : AbstractTreeProvider, IChildHandler, IDomainObjectHandler, IPropertyGenerator
    {
        public override object Application => null;
        public override string Name => "Model";
        public override NavigatorNode CreateRoot() => new NavigatorNode(this, null, "model", Session.ActiveModel);
        public bool CanHaveChildren(NavigatorNode node) => node.Tag is ModelRecord;
        public List<NavigatorNode> GetChildren(NavigatorNode node, ChildrenType type) =>
            Session.ActiveModel.Elements.Select(e => new NavigatorNode(this, node, e.Id.ToString(), e)).ToList();
        public object GetDomainObject(NavigatorNode node) => node.Tag is ElementRecord e ? Element.FromRecord(e) : null;
        /// <summary>
        /// The tag is cast to ElementRecord directly, so this is only valid for element nodes.
        /// </summary>
        public ECInstanceList GetPropertyList(NavigatorNode node) => new ECInstanceList { new ECClass(((ElementRecord)node.Tag).Type).CreateInstance() };
        public bool PassesThruChildrenProperties(NavigatorNode node) => false;
    }

    static readonly ModelTree tree = new ModelTree();
    static readonly RepositoryConnection connection;
    /// <summary>
    /// A unique folder per run keeps the saved settings file apart from other runs; the design's
    /// _USTN_USERPREF points at it.
    /// </summary>
    static readonly string settingsDirectory = Path.Combine(Path.GetTempPath(), "ecuisupport-" + Guid.NewGuid());
    static readonly CommandExecutor executor;

    static ECUISupportTests()
    {
        Directory.CreateDirectory(settingsDirectory);
        // The config variables give the settings folder and the help file name checked later; the
        // two elements are the ids that Item(1) and Item(2) refer to.
        Session.ActiveFile = DesignFile.Parse("config _USTN_USERPREF = " + settingsDirectory + "\nconfig _USTN_HELPNAMESPACE = ustation.chm\nelement Line id=1 0,0 1,1\nelement TableEntry id=2\n");
        // Loaded before the lookup below, which throws unless exactly one CommandExecutor is among
        // the shared implementations.
        Session.LoadAssembly(typeof(CommandExecutor).Assembly);
        // The tree is handed to the DEA provider through the extended parameters under the key
        // "tree".
        connection = RepositoryConnectionServiceFactory.GetService().Open(new ECSession(), "Bentley.ECUISupport.DEAProvider", "tree", null, ExtendedParameters.Create("tree", tree));
        executor = Shared<IAUICommandExecutorExtension>().OfType<CommandExecutor>().Single();
    }

    static IEnumerable<T> Shared<T>() => ((T[])ExtensionDirectory.GetSharedImplementationsOf(typeof(T)));

    /// <summary>The display item a Design Explorer tree gives for an element.</summary>
    static AUIDisplayItem Item(long id)
    {
        // The NavigatorNode is stored in the extended data under "NavigatorNode", with the element
        // found by that id as its tag.
        var item = new NavNode("Bentley.ECUISupport.DesignExplorerNavigationAdapter", "", "", id.ToString());
        item.ExtendedDataValueSetter["NavigatorNode"] = new NavigatorNode(tree, null, id.ToString(), Session.ActiveModel.Find(id));
        return item;
    }

    /// <summary>
    /// Takes the first current command item with the id; First throws InvalidOperationException if
    /// none matches.
    /// </summary>
    static AUICommandItem Command(string id) => MSAUICommandManagerExtension.CommandItems.First(i => i.CommandId == id);

    [Fact]
    public void DisplayCommandsShowTheElementsOfTheSelectedItemsInTheView()
    {
        // Update takes the display items from the enumerator, so the HighlightElement arguments
        // carry item 1 as displayItem.
        MSAUICommandManagerExtension.Update(new List<AUIDisplayItem> { Item(1) }.GetEnumerator());
        // Messages are cleared so the final check sees only this test's output.
        Session.Messages.Clear();
        Assert.True(executor.ExecuteCommand(connection, "HighlightElement", Command("HighlightElement").CommandArgs));
        Assert.True(Command("HighlightElement").Checked);
        Assert.True(Command("TransparentElements").Enabled); // a 3D model
        // CommandExecuteOnElement takes the same displayItem plus DO_SELECT, which puts element 1
        // into the selection set.
        var onElement = ExtendedParameters.Create("displayItem", Command("HighlightElement").CommandArgs["displayItem"]);
        onElement.Add("DO_SELECT", "true");
        Assert.True(executor.ExecuteCommand(connection, "CommandExecuteOnElement", onElement));
        Assert.Equal(1, Session.SelectionSet.Single().Id);
        // The second HighlightElement run is what yields the "all elements displayed" message;
        // Distinct drops repeated messages from the comparison.
        Assert.True(executor.ExecuteCommand(connection, "HighlightElement", Command("HighlightElement").CommandArgs));
        Assert.Equal(new[] { "view 1: highlighted 1", "selection set: 1", "view 1: all elements displayed" }, Session.Messages.Distinct());
        // An unknown command id returns false rather than throwing, even with null arguments.
        Assert.False(executor.ExecuteCommand(connection, "NoSuchCommand", null));
    }

    [Fact]
    public void CommandsAreOfferedOnlyForAllowedFeatureAspects()
    {
        // With Trans and Zoom disallowed, the manager built next offers only these four commands.
        FeatureAspects.Disallowed.UnionWith(new[] { ECUISupportFeatures.Trans, ECUISupportFeatures.Zoom });
        try
        {
            new MSAUICommandManagerExtension();
            Assert.Equal(new[] { "HighlightElement", "IsolateElement", "SelectElement", "ZoomHighlightIsolateOptions" },
                MSAUICommandManagerExtension.CommandItems.Select(i => i.CommandId));
            Assert.Equal("Highlight", Command("HighlightElement").Label);
        }
        finally
        {
            // Clearing the set and building the manager again restores the full command list for
            // other tests.
            FeatureAspects.Disallowed.Clear();
            new MSAUICommandManagerExtension();
        }
    }

    [Fact]
    public void DisplaySettingsFormClosedWithOkSavesTheSettingsAsXmlInTheUserPreferenceDirectory()
    {
        // Saving first writes the XML file into the _USTN_USERPREF folder, with the zoom factor
        // 2.5 that the form later keeps.
        DisplaySettingsManager.SaveSettings(new DisplaySettingsData(2.5m, false, null, false, 1));
        Assert.Equal(Path.Combine(settingsDirectory, "ECUISupportDisplaySettings.xml"), DisplaySettingsManager.GetSettingsFile());
        using (var form = new DisplaySettingsForm())
        {
            form.Show();
            // A non-numeric nesting depth leaves DialogResult at None, so the form stays open; "3"
            // then passes, and the OK click saves.
            form.Controls.OfType<TextBox>().Single().Text = "none";
            ((Button)form.AcceptButton).PerformClick();
            Assert.Equal(DialogResult.None, form.DialogResult); // a bad nesting depth
            form.Controls.OfType<TextBox>().Single().Text = "3";
            ((Button)form.AcceptButton).PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
        }
        // The reloaded settings keep the zoom factor from SaveSettings and the depth typed into
        // the form.
        var loaded = DisplaySettingsManager.LoadSettings();
        Assert.Equal(2.5m, loaded.ZoomFactor);
        Assert.Equal(3, loaded.NestingDeph);
        Assert.False(loaded.UnlimitedNestingDeph);
    }

    [Fact]
    public void DetailsPaneToolbarShowsAndHidesTheDetailsForm()
    {
        var provider = Shared<IECToolBarProvider>().OfType<DPToolBarProvider>().Single();
        // Without the ECBrowser id in the parameters, the provider gives no toolbars.
        Assert.Null(provider.GetToolBars(null, ExtendedParameters.Create()));
        var browser = ExtendedParameters.Create(ECBrowser.ECBrowserId, true);
        Assert.False(provider.GetToolBars(null, browser)[0][0].Checked);
        try
        {
            // Each run of this command toggles the details form, and the toolbar button's Checked
            // state follows the form's visibility.
            Assert.True(executor.ExecuteCommand(connection, "DetailsPaneSwitchingOnOffCommand", null));
            Assert.True(KeyinCommands.IsDetailsFormVisible);
            Assert.True(provider.GetToolBars(null, browser)[0][0].Checked);
            executor.ExecuteCommand(connection, "DetailsPaneSwitchingOnOffCommand", null);
            Assert.False(KeyinCommands.IsDetailsFormVisible);
            // A ShowECBDetailsEvent carrying true opens the form again without the command.
            new ShowECBDetailsEvent(true).Trigger(false, 0);
            Assert.True(KeyinCommands.IsDetailsFormVisible);
        }
        finally { KeyinCommands.CloseDetails(); }
    }

    [Fact]
    public void DeleteIsHiddenForGraphicalItems()
    {
        var commands = Shared<ECBrowserCommandManagerExtension>().Single();
        var context = ExtendedParameters.Create();
        NamedValueAccessor<RepositoryConnection, RepositoryConnection>.SetIn(context, connection);
        // Item 1 is a Line and gets no Delete; item 2, a TableEntry, keeps it. Without a
        // connection in the context, Delete is offered even for item 1.
        Assert.DoesNotContain(commands.GetCommandItems(new ECSession(), Item(1), context), c => c.CommandId == "Delete");
        Assert.Contains(commands.GetCommandItems(new ECSession(), Item(2), context), c => c.CommandId == "Delete");
        Assert.Contains(commands.GetCommandItems(new ECSession(), Item(1), ExtendedParameters.Create()), c => c.CommandId == "Delete");
    }

    [Fact]
    public unsafe void ElementLocatorManagerFindsTheElementOfADisplayItem()
    {
        // GetElement returns ElemHandle pointers; the test dereferences the single one to read its
        // element id.
        var handles = ElementLocatorManager.GetElement(connection, Item(1), ExtendedParameters.Create());
        Assert.Equal(1, Bentley.IElementRef.Element(((ElemHandle*)handles.Single())->GetElementRef()).Id);
        Assert.True(ElementLocatorManager.IsSupportedConnection(connection, null));
        // A connection opened for another plugin is not supported, so GetElement gives null for
        // it, while a null connection throws ArgumentNullException.
        var other = new RepositoryConnectionService().Open(new ECSession(), "OtherPlugin", "here", null, null);
        Assert.False(ElementLocatorManager.IsSupportedConnection(other, null));
        Assert.Null(ElementLocatorManager.GetElement(other, Item(1), null));
        Assert.Throws<ArgumentNullException>(() => ElementLocatorManager.GetElement(null, Item(1), null));
    }

    [Fact]
    public void BrowserSelectionAndHelpEventsReachTheCommandExecutor()
    {
        // A multi-selection event for item 2 fills the displayItem argument of every command item,
        // as a tree selection does.
        new MultiSelectedEvent(new ECSession(), null, null, connection, new ContentModelObserverGrid(new[] { Item(2) })).Trigger(true, 0);
        Assert.All(MSAUICommandManagerExtension.CommandItems, i => Assert.True(i.CommandArgs.ContainsKey("displayItem")));
        Session.Messages.Clear();
        // HelpRequestedEvent returns 1 and asks the host for help using the configured help file
        // and the "ECBrowser" key.
        using (var control = new Control())
            Assert.Equal(1, new HelpRequestedEvent(control, "ECBrowser").Trigger(false, 0));
        Assert.Equal("help: ustation.chm, key ECBrowser", Session.Messages.Single());
    }
}
