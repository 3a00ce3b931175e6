/*
 * Tests of the plant area browser: its navigation, content and view providers, its context menu
 * and tool bar, and PlantAreaUtilities' reading of the area hierarchy. The static constructor
 * builds a two-level schema (AREA_CLASS holding UNIT through AREA_HAS_UNIT, plus a plain PIPE),
 * hands it to SchemaUtilities, and loads a design file with four numbered elements and the plugin
 * assemblies. It then imports the schema into the DGN connection and creates the ContextMenu by
 * reflection. Add drives a command as a user would: queue a dialog answer, run it, pick an
 * element, then find the new volume by name. Select passes a node through the content provider,
 * which stores it in the static CurrentSelectedNode that later commands act on. Tests clear that
 * node before adding a root, and all of them share one session and file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Interop.MicroStationDGN;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.Plant.Utilities;
using HostStandIn;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// As the start: 003's DGN EC plugin and 017 loaded (their [ECExtension] providers created), the connection opened by
// 020's DgnUtilities on the active model. The plant schema (an area holding units, each class marked VOLUMEDEFCLASS with
// its child classes) stands in for the one 014 hands to SchemaUtilities.Initialize. Dialogs are answered by the start's
// "host answer".
public class PlantAreaBrowserTests
{
    /// <summary>
    /// Schema named OpenPlant_3D, version 8.11, prefix op, shared by every test except the one that
    /// swaps in its own.
    /// </summary>
    static readonly ECSchema Schema = new ECSchema("OpenPlant_3D", 8, 11, "op");
    static readonly ECRelationshipClass AreaHasUnit = new ECRelationshipClass("AREA_HAS_UNIT");
    /// <summary>
    /// Evaluated on every access rather than cached, so it follows whatever connection DgnUtilities
    /// holds at the time.
    /// </summary>
    static RepositoryConnection Connection => DgnUtilities.GetInstance().GetDGNConnection();
    static readonly ECSession EcSession = new ECSession();
    /// <summary>
    /// Set once in the static constructor and used through the command executor, command manager
    /// and tool bar provider interfaces.
    /// </summary>
    static readonly object Menu;
    /// <summary>
    /// The full path of areas.dgn in the working directory. It is both the file the session opens
    /// and that file's OPM_FILE_PLANTAREAS value, so the active file is the area file.
    /// </summary>
    static readonly string AreaFile = System.IO.Path.GetFullPath("areas.dgn");

    /// <summary>
    /// Defines a class with a NAME string property and a VOLUMEDEFCLASS attribute listing its child
    /// class names and, when given, its icon, and adds it to the shared Schema.
    /// </summary>
    static ECClass Volume(string name, string icon, params string[] children)
    {
        var attributeClass = new ECClass("VOLUMEDEFCLASS");
        attributeClass.Add(new ECProperty("CHILDREN", new ECArrayType(EC.StringType)));
        attributeClass.Add(new ECProperty("ICON", EC.StringType));
        var attribute = attributeClass.CreateInstance();
        var array = (IECArrayValue)attribute["CHILDREN"];
        // Array entries are written by index; with no children the CHILDREN array stays empty.
        for (int i = 0; i < children.Length; i++) array[i].StringValue = children[i];
        // A null icon leaves ICON unset. UNIT is declared this way, and the tree test sees it with
        // the Blank image.
        if (icon != null) attribute["ICON"].StringValue = icon;
        var c = new ECClass(name);
        c.Add(new ECProperty("NAME", EC.StringType));
        c.CustomAttributes.Add(attribute);
        Schema.AddClass(c);
        return c;
    }

    static PlantAreaBrowserTests()
    {
        // AREA_CLASS lists UNIT as its child and is the relationship's source. UNIT, with no
        // children, is its target.
        AreaHasUnit.Source.Add(Volume("AREA_CLASS", "Area", "UNIT"));
        AreaHasUnit.Target.Add(Volume("UNIT", null));
        Schema.AddClass(AreaHasUnit);
        // PIPE carries no VOLUMEDEFCLASS attribute, so IsPlantArea is false for it.
        Schema.AddClass(new ECClass("PIPE"));
        SchemaUtilities.Initialize(Schema);
        Session.Reset();
        Session.ActiveFile = HostStandIn.DesignFile.Parse("config OPM_FILE_PLANTAREAS = " + AreaFile + "\nconfig OPM_DIR_PROGRAM = " + AppDomain.CurrentDomain.BaseDirectory +
            "\nelement shape id=7 0,0 10,0 10,20 0,20\nelement line id=8 0,0 5,5\nelement shape id=9 2,2 6,2 6,6 2,6\nelement shape id=10 20,0 40,0 40,10 20,10", AreaFile);
        Session.LoadAssembly(typeof(Bentley.DGNECPlugin.DgnECRepositoryConnectionProvider).Assembly);
        Session.LoadAssembly(typeof(PlantAreaUtilities).Assembly);
        Session.LoadAssembly(typeof(Host.Program).Assembly);   // the start's key-ins and OpenPlant's file-open handler
        // Importing the schema into the connection is what lets instances of its classes be
        // written to and read from the file.
        Bentley.DGNECPlugin.DgnECPersistenceProvider.GetInstance().ImportSchema(Connection, Schema, ExtendedParameters.Create());
        // The true argument lets Activator use a non-public constructor of ContextMenu.
        Menu = Activator.CreateInstance(typeof(PlantAreaUtilities).Assembly.GetType("Bentley.Plant.PlantAreaBrowser.ContextMenu"), true);
    }

    static IECInstance New(string className, string name)
    {
        var instance = Schema.GetClass(className).CreateInstance();
        instance["NAME"].StringValue = name;
        return instance;
    }

    /// <summary>
    /// Runs a menu command on the current connection and returns the executor's success flag.
    /// </summary>
    static bool Run(string command) => ((IAUICommandExecutorExtension)Menu).ExecuteCommand(Connection, command, ExtendedParameters.Create());

    /// <summary>
    /// Asking the content provider for the node's contents makes it the current selection. The page
    /// size 10 is more than one instance needs.
    /// </summary>
    static NavNode Select(IECInstance instance)
    {
        var node = NavigationNodeCreationHelper.CreateInstanceNavigationNode(instance, true);
        Loaded<PlantAreaContentProvider>().GetContents(Connection, new List<ContentProviderPageableContainer>(), new ContentGroup(), node, 10, ExtendedParameters.Create());
        return node;
    }

    /// <summary>Answers the instance dialog with the name, runs the add command, picks the element: the new volume.</summary>
    static IECInstance Add(string command, string name, long elementId)
    {
        // The queued answer confirms the command's dialog with OK and fills its NAME field.
        Host.Program.GiveAnswer("OK NAME=" + name);
        // The command runs while Answering is active, so its dialog takes the queued answer.
        using (Host.Program.Answering())
            Assert.True(Run(command));
        // Picking the element with the active tool completes the add.
        new ApplicationClass().CommandState.Pick(new Element(Session.ActiveModel.Find(elementId)), new Point3d());
        // A refused pick adds nothing, so the lookup gives null. When a name repeats across tests,
        // the last instance read with it is taken.
        return Volumes().LastOrDefault(i => i["NAME"].StringValue == name);
    }

    /// <summary>
    /// Areas first, then units, each read from the file through the connection.
    /// </summary>
    static IECInstance[] Volumes() => new[] { "AREA_CLASS", "UNIT" }.SelectMany(c => DgnUtilities.GetInstance().GetInstancesFromDgn(c, Connection)).ToArray();

    /// <summary>
    /// Single requires exactly one loaded object of the type and throws otherwise.
    /// </summary>
    static T Loaded<T>() => Session.Loaded.OfType<T>().Single();

    [Fact]
    public void AddRootVolumeAskedInItsDialogMakesACellOfThePickedShapeAndRefusesALine()
    {
        // With nothing selected, ADD_ROOT_OBJECT makes a top-level area.
        PlantAreaContentProvider.CurrentSelectedNode = null;
        var count = Session.ActiveModel.Elements.Count;
        // Element 8 is a line, so the add is refused: no element is added and no locate tool is
        // left running.
        Assert.Null(Add("ADD_ROOT_OBJECT", "North", 8));
        Assert.Equal(count, Session.ActiveModel.Elements.Count);
        Assert.Null(new ApplicationClass().CommandState.CurrentLocate);

        var area = Add("ADD_ROOT_OBJECT", "North", 7);
        var cell = Session.ActiveModel.Elements.Last();
        // The cell is named after the volume class, and its components string starts with the
        // picked element's id.
        Assert.Equal(("cell", "AREA_CLASS", "7,text"), (cell.Type, cell.Properties["name"], cell.Properties["components"]));
        // The cell's single point 5,10,0 is the centre of shape 7, which spans 0..10 by 0..20.
        Assert.Equal(new[] { 5.0, 10.0, 0.0 }, cell.Points.Single());
        // The instance id embeds the cell's element id in hex; a cell with id 255 would give
        // DGNEC::m0-FF::1.
        Assert.Equal("DGNEC::m0-" + cell.Id.ToString("X") + "::1", area.InstanceId);

        Select(area); // the tool bar's and a root area's menu "Add" with that area selected
        // A root add still succeeds with an area selected, and shape 7 can be picked again for it.
        Assert.NotNull(Add("ADD_ROOT_OBJECT", "East", 7));
    }

    [Fact]
    public void TheBrowserShowsAreasTheirUnitsAndTheSelectedVolumesProperties()
    {
        var area = New("AREA_CLASS", "Area 1");
        var unit = New("UNIT", "Unit 1");
        var relationship = (IECRelationshipInstance)AreaHasUnit.CreateInstance();
        relationship.Source = area;
        relationship.Target = unit;
        // The two instances and their relationship are written in one call.
        DgnUtilities.GetInstance().WriteECInstancesToDgn(new ArrayList { area, unit, relationship }, Connection);
        var navigation = Loaded<PlantAreaNavigationProvider>();
        // Areas written by other tests may also be roots, so the node is picked by its label.
        var root = navigation.GetRootNodes(Connection, ExtendedParameters.Create()).Single(n => n.Label == "Area 1");
        // The area's icon Area becomes the literal image id, and its unit makes it expandable.
        Assert.Equal((true, "ECLiteralImage://Area"), (root.HasChildren, root.CollapsedImageID));
        // Its single child is the unit: it has no children, and with no icon it shows the Blank
        // image.
        var child = navigation.GetChildren(Connection, root, -1, ExtendedParameters.Create()).Single();
        Assert.Equal((unit.InstanceId, false, "ECLiteralImage://Blank"), (child.IECInstance.InstanceId, child.HasChildren, child.ExpandedImageID));

        var containers = new List<ContentProviderPageableContainer>();
        // The provider reports one item, places the unit's instance in a single container, and
        // records the node as the current selection.
        Assert.Equal(1, Loaded<PlantAreaContentProvider>().GetContents(Connection, containers, new ContentGroup(), child, 10, ExtendedParameters.Create()));
        Assert.Same(child.IECInstance, containers.Single().Single());
        Assert.Same(child, PlantAreaContentProvider.CurrentSelectedNode);
        var view = new ECView();
        Loaded<PlantAreaViewProvider>().GetView(Connection, view, child, null, ExtendedParameters.Create());
        Assert.Equal("PropertyPane", view.ContentGroups.Single().DisplayType);

        // The supplier offers exactly one default tree, whose provider filter names the navigation
        // provider and the DGN EC plugin.
        var tree = new PlantAreaTypeSupplier().GetDefaultTrees(EcSession).Single();
        Assert.Equal("PlantArea Manager", tree.TreeName);
        NamedValueAccessor<ProviderFilter, ProviderFilter>.TryGetFrom(tree.ExtendedParameters, out var filter);
        Assert.Equal(new[] { "PlantAreaNavigationProvider", "Bentley.DGNECPlugin" }, filter.Providers);
    }

    [Fact]
    public void TheMenuOfASelectedVolumeAndTheToolBarWithItsShippedIcons()
    {
        // Ids are joined by single spaces, so a double space in an expected string marks an item
        // whose CommandId is empty.
        string Ids(AUICommandItemList list) => string.Join(" ", list.Select(c => c.CommandId));
        var menu = (IAUICommandManagerExtension)Menu;
        // With no node, the menu offers only the root add.
        Assert.Equal("ADD_ROOT_OBJECT", Ids(menu.GetCommandItems(EcSession, null, ExtendedParameters.Create())));
        // For an area: root add, an empty item, a child add carrying the child class after a
        // semicolon, another empty item, and delete.
        Assert.Equal("ADD_ROOT_OBJECT  ADD_CHILD_OBJECT;UNIT  DELETE_OBJECT", Ids(menu.GetCommandItems(EcSession, Select(New("AREA_CLASS", "A")), ExtendedParameters.Create())));
        // A unit has no child classes, so it offers a sibling add and delete.
        Assert.Equal("ADD_SIBLING_OBJECT  DELETE_OBJECT", Ids(menu.GetCommandItems(EcSession, Select(New("UNIT", "U")), ExtendedParameters.Create())));
        var toolBar = ((IECToolBarProvider)Menu).GetToolBars(EcSession, ExtendedParameters.Create()).Single();
        Assert.Equal("ADD_ROOT_OBJECT DELETE_OBJECT", Ids(toolBar));
        // Each tool bar image is a bitmap 16 pixels wide, stored in CommandArgs under the item's
        // ImageId key.
        Assert.All(toolBar, item => Assert.Equal(16, ((Bitmap)item.CommandArgs[item.ImageId]).Width));
    }

    [Fact]
    public void AddSiblingOfASelectedUnitAddsAUnitToItsArea()
    {
        PlantAreaContentProvider.CurrentSelectedNode = null;
        // Shape 10 for the area, and shape 9 for both units.
        var area = Add("ADD_ROOT_OBJECT", "West", 10);
        Select(area);
        var unit = Add("ADD_CHILD_OBJECT;UNIT", "Pumps", 9);
        Select(unit);
        // With the unit selected, the sibling is made a UNIT under the same area.
        var sibling = Add("ADD_SIBLING_OBJECT", "Fans", 9);
        Assert.Equal("UNIT", sibling.ClassDefinition.Name);
        // The area's related units, sorted by id, must be exactly the two added.
        Assert.Equal(new[] { unit.InstanceId, sibling.InstanceId },
            DgnUtilities.GetInstance().GetRelatedInstances(area, AreaHasUnit, Schema.GetClass("UNIT"), Connection).Select(i => i.InstanceId).OrderBy(id => id));
    }

    /// <summary>
    /// Counts tree refresh events. EventCallback returns true, since the incremented count is
    /// always above zero.
    /// </summary>
    class RefreshCount : IEventHookHandler
    {
        public int Count;
        public string[] ApplicationTypes => new[] { TreeRefreshEvent.ApplicationName };
        public bool EventCallback(string application, int hookCode, object args, ref int returnCode) => ++Count > 0;
    }

    [Fact]
    public void DeleteAnsweredYesDeletesTheVolumeWithItsChildrenAndRefreshesTheTree()
    {
        PlantAreaContentProvider.CurrentSelectedNode = null;
        var area = Add("ADD_ROOT_OBJECT", "South", 10);
        Select(area);
        var unit = Add("ADD_CHILD_OBJECT;UNIT", "Pumps", 9);
        // Exactly one unit is related to the new area before the delete.
        Assert.Equal(unit.InstanceId, DgnUtilities.GetInstance().GetRelatedInstances(area, AreaHasUnit, Schema.GetClass("UNIT"), Connection).Single().InstanceId);

        var refreshes = new RefreshCount();
        EventHookManager.RegisterEventHook(refreshes);
        // Yes answers the delete question, and OK answers the dialog that follows it.
        Host.Program.GiveAnswer("Yes");
        Host.Program.GiveAnswer("OK");
        using (Host.Program.Answering())
            Assert.True(Run("DELETE_OBJECT"));
        // The hook is removed so that refreshes from later tests are not counted.
        EventHookManager.UnregisterEventHook(refreshes);
        Assert.Empty(Volumes().Where(v => v.InstanceId == area.InstanceId || v.InstanceId == unit.InstanceId));
        // Deleting the area together with its unit refreshes the tree once.
        Assert.Equal(1, refreshes.Count);
    }

    [Fact]
    public void UtilitiesReadTheHierarchyAndTheAreaFileCheckAttachesOrEdits()
    {
        var utilities = new PlantAreaUtilities();
        // UNIT carries VOLUMEDEFCLASS and PIPE does not.
        Assert.True(utilities.IsPlantArea(Schema.GetClass("UNIT")));
        Assert.False(utilities.IsPlantArea(Schema.GetClass("PIPE")));
        // UNIT's parent is the class whose CHILDREN lists it. AREA_CLASS is listed by none, so it
        // has no parent and is the top class.
        Assert.Equal("AREA_CLASS", utilities.GetParentClass("UNIT").Name);
        Assert.Null(utilities.GetParentClass(Schema.GetClass("AREA_CLASS")));
        Assert.Equal("AREA_CLASS", utilities.GetTopPlantAreaClass().Name);
        Assert.Equal(new[] { "UNIT" }, utilities.GetPlantAreaClassesWithGraphics().Cast<IECClass>().Select(c => c.Name));
        Assert.Same(AreaHasUnit, utilities.GetRelationshipToParentClass(Schema.GetClass("UNIT")));

        // With the area file pointing elsewhere, answering No attaches other.dgn to the active
        // model instead of opening it, and edit mode stays off.
        Session.ActiveFile.ConfigVariables["OPM_FILE_PLANTAREAS"] = "other.dgn";
        Host.Program.GiveAnswer("No");
        using (Host.Program.Answering())
            Assert.True(utilities.CheckIfPlantAreaFileLoaded());
        Assert.False(PlantAreaContentProvider.IsRunningInEditMode);
        Assert.Equal("other.dgn", new ApplicationClass().ActiveModelReference.Attachments.Cast<Attachment>().Single().DesignFile.FullName);
        // With the path restored, the active file is the area file, so the check succeeds with no
        // answer queued and turns edit mode on.
        Session.ActiveFile.ConfigVariables["OPM_FILE_PLANTAREAS"] = AreaFile;
        Assert.True(utilities.CheckIfPlantAreaFileLoaded());
        Assert.True(PlantAreaContentProvider.IsRunningInEditMode);
    }

    [Fact]
    public void ALeafVolumeWithoutAChildListIsNoParentOfTheTopClass()
    {
        // as the schema reader gives it for <VOLUMEDEFCLASS><ICON>Unit</ICON></VOLUMEDEFCLASS>: no CHILDREN
        var schema = new ECSchema("OpenPlant_3D", 8, 11, "op");
        // AREA_CLASS gets a CHILDREN property listing UNIT, while UNIT's attribute class has no
        // properties at all.
        foreach (var name in new[] { "AREA_CLASS", "UNIT" })
        {
            var attributeClass = new ECClass("VOLUMEDEFCLASS");
            if (name == "AREA_CLASS") attributeClass.Add(new ECProperty("CHILDREN", new ECArrayType(EC.StringType)));
            var attribute = attributeClass.CreateInstance();
            if (name == "AREA_CLASS") ((IECArrayValue)attribute["CHILDREN"])[0].StringValue = "UNIT";
            var c = new ECClass(name);
            c.CustomAttributes.Add(attribute);
            schema.AddClass(c);
        }
        // SchemaUtilities is switched to this schema, and the finally block hands the shared
        // Schema back so that later tests see it.
        SchemaUtilities.Initialize(schema);
        try
        {
            var utilities = new PlantAreaUtilities();
            // Both overloads find no parent for AREA_CLASS, and UNIT's missing CHILDREN does not
            // make it a parent of the top class.
            Assert.Null(utilities.GetParentClass(schema.GetClass("AREA_CLASS")));
            Assert.Null(utilities.GetParentClass("AREA_CLASS"));
            Assert.Equal("AREA_CLASS", utilities.GetTopPlantAreaClass().Name);
        }
        finally
        {
            SchemaUtilities.Initialize(Schema);
        }
    }

    [Fact]
    public void AnAreaAddedInTheAreaFileThatYesOpensLandsInThatFilesTree()
    {
        // The active file is kept so it can be restored afterwards.
        var before = Session.ActiveFile;
        var other = System.IO.Path.GetFullPath("areas2.dgn.txt");
        // The second file's OPM_FILE_PLANTAREAS points at itself, and it has its own shape 7, so
        // the same id can be picked once it is open.
        System.IO.File.WriteAllText(other, "config OPM_FILE_PLANTAREAS = " + other + "\nelement shape id=7 0,0 10,0 10,20 0,20");
        // The current file names the other file as its area file, so the area check asks whether
        // to open it.
        before.ConfigVariables["OPM_FILE_PLANTAREAS"] = other;
        try
        {
            PlantAreaContentProvider.CurrentSelectedNode = null;
            // Yes opens the area file, and the next answer names the new area East.
            Host.Program.GiveAnswer("Yes");
            Host.Program.GiveAnswer("OK NAME=East");
            using (Host.Program.Answering())
                Assert.Contains("edit mode True, active file " + other, Session.RunKeyin("host plantarea file") + Session.RunKeyin("host plantarea command ADD_ROOT_OBJECT"));
            // Locating element 7 in the newly active file completes the add.
            Session.RunKeyin("host locate 7");
            Assert.Contains("East (AREA_CLASS, ECLiteralImage://Area)", Session.RunKeyin("host plantarea tree"));
            Assert.Contains("NAME = East", Session.RunKeyin("host plantarea select East"));
        }
        finally
        {
            // The original area path is restored on the original file before that file is made
            // active again.
            before.ConfigVariables["OPM_FILE_PLANTAREAS"] = AreaFile;
            Session.ActiveFile = before;   // back to the tests' file, with a connection to it
            // Setting the DGN connection to null drops the one used while the other file was
            // active.
            DgnUtilities.GetInstance().SetDGNConnection(null);
        }
    }
}
