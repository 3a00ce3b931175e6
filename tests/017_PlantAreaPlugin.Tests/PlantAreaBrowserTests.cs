using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Interop.MicroStationDGN;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.Plant.Utilities;
using HostStandIn;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// The plant schema stands in for the one 014 (BMECInstanceManager.GetApplicationSchema, not brought in) hands to
// SchemaUtilities.Initialize: an area holding units, each class marked VOLUMEDEFCLASS with its child classes.
public class PlantAreaBrowserTests
{
    static readonly ECSchema Schema = new ECSchema("OpenPlant_3D", 8, 11, "op");
    static readonly ECRelationshipClass AreaHasUnit = new ECRelationshipClass("AREA_HAS_UNIT");
    static readonly RepositoryConnection Connection;
    static readonly ECSession EcSession = new ECSession();

    static ECClass Volume(string name, string icon, params string[] children)
    {
        var attributeClass = new ECClass("VOLUMEDEFCLASS");
        attributeClass.Add(new ECProperty("CHILDREN", new ECArrayType(EC.StringType)));
        attributeClass.Add(new ECProperty("ICON", EC.StringType));
        var attribute = attributeClass.CreateInstance();
        var array = (IECArrayValue)attribute["CHILDREN"];
        for (int i = 0; i < children.Length; i++) array[i].StringValue = children[i];
        if (icon != null) attribute["ICON"].StringValue = icon;
        var c = new ECClass(name);
        c.Add(new ECProperty("NAME", EC.StringType));
        c.CustomAttributes.Add(attribute);
        Schema.AddClass(c);
        return c;
    }

    static PlantAreaBrowserTests()
    {
        AreaHasUnit.Source.Add(Volume("AREA_CLASS", "Area", "UNIT"));
        AreaHasUnit.Target.Add(Volume("UNIT", null));
        Schema.AddClass(AreaHasUnit);
        Schema.AddClass(new ECClass("PIPE"));
        SchemaUtilities.Initialize(Schema);
        Session.Reset();
        Session.ActiveFile = HostStandIn.DesignFile.Parse("config OPM_FILE_PLANTAREAS = areas.dgn\nelement shape id=7 0,0 10,0 10,20 0,20\nelement line id=8 0,0 5,5", "areas.dgn");
        Session.LoadAssembly(typeof(PlantAreaUtilities).Assembly);
        Connection = DgnUtilities.GetInstance().GetDGNConnection();
    }

    static IECInstance New(string className, string name)
    {
        var instance = Schema.GetClass(className).CreateInstance();
        instance["NAME"].StringValue = name;
        return instance;
    }

    static (IECInstance area, IECInstance unit) AreaWithUnit(string area, string unit)
    {
        var a = New("AREA_CLASS", area);
        var u = New("UNIT", unit);
        var relationship = (IECRelationshipInstance)AreaHasUnit.CreateInstance();
        relationship.Source = a;
        relationship.Target = u;
        DgnUtilities.GetInstance().WriteECInstancesToDgn(new ArrayList { a, u, relationship }, Connection);
        return (a, u);
    }

    static T Loaded<T>() => Session.Loaded.OfType<T>().Single();

    static object Internal(string name, params object[] args) =>
        Activator.CreateInstance(typeof(PlantAreaUtilities).Assembly.GetType("Bentley.Plant.PlantAreaBrowser." + name),
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);

    [Fact]
    public void TheBrowserShowsAreasTheirUnitsAndTheSelectedVolumesProperties()
    {
        var (area, unit) = AreaWithUnit("Area 1", "Unit 1");
        var navigation = Loaded<PlantAreaNavigationProvider>();
        var root = navigation.GetRootNodes(Connection, ExtendedParameters.Create()).Single(n => n.Label == "Area 1");
        Assert.True(root.HasChildren);
        Assert.Equal("ECLiteralImage://Area", root.CollapsedImageID);
        var child = navigation.GetChildren(Connection, root, -1, ExtendedParameters.Create()).Single();
        Assert.Same(unit, child.IECInstance);
        Assert.False(child.HasChildren);
        Assert.Equal("ECLiteralImage://Blank", child.ExpandedImageID);
        Assert.Same(area, navigation.GetParent(Connection, child, ExtendedParameters.Create()).IECInstance);

        var containers = new List<ContentProviderPageableContainer>();
        Assert.Equal(1, Loaded<PlantAreaContentProvider>().GetContents(Connection, containers, new ContentGroup(), child, 10, ExtendedParameters.Create()));
        Assert.Same(unit, containers.Single().Single());
        Assert.Same(child, PlantAreaContentProvider.CurrentSelectedNode);
        var view = new ECView();
        Loaded<PlantAreaViewProvider>().GetView(Connection, view, child, null, ExtendedParameters.Create());
        Assert.Equal("PropertyPane", view.ContentGroups.Single().DisplayType);

        var tree = new PlantAreaTypeSupplier().GetDefaultTrees(EcSession).Single();
        Assert.Equal("PlantArea Manager", tree.TreeName);
        NamedValueAccessor<ProviderFilter, ProviderFilter>.TryGetFrom(tree.ExtendedParameters, out var filter);
        Assert.Equal(new[] { "PlantAreaNavigationProvider", "Bentley.DGNECPlugin" }, filter.Providers);
    }

    [Fact]
    public void TheMenuOffersAddAndDeleteAndTheLocateMakesACellForTheNewVolume()
    {
        var (area, unit) = AreaWithUnit("Area 2", "Unit 2");
        var menu = (IAUICommandManagerExtension)Internal("ContextMenu");
        string Ids(AUICommandItemList list) => string.Join(" ", list.Select(c => c.CommandId));
        Assert.Equal("ADD_ROOT_OBJECT", Ids(menu.GetCommandItems(EcSession, null, ExtendedParameters.Create())));
        var areaNode = NavigationNodeCreationHelper.CreateInstanceNavigationNode(area, true);
        Assert.Equal("ADD_ROOT_OBJECT  ADD_CHILD_OBJECT;UNIT  DELETE_OBJECT", Ids(menu.GetCommandItems(EcSession, areaNode, ExtendedParameters.Create())));
        var unitNode = NavigationNodeCreationHelper.CreateInstanceNavigationNode(unit, false);
        Assert.Equal("ADD_SIBLING_OBJECT  DELETE_OBJECT", Ids(menu.GetCommandItems(EcSession, unitNode, ExtendedParameters.Create())));
        Assert.Equal("ADD_ROOT_OBJECT DELETE_OBJECT", Ids(((IECToolBarProvider)menu).GetToolBars(EcSession, ExtendedParameters.Create()).Single()));

        var newUnit = New("UNIT", "Unit 3");
        var app = new ApplicationClass();
        app.CommandState.StartLocate((ILocateCommandEvents)Internal("PrimitiveLocator", newUnit, area, Connection));
        app.CommandState.Pick(new Element(Session.ActiveModel.Find(7)), new Point3d());
        var cell = Session.ActiveModel.Elements.Last();
        Assert.Equal("cell", cell.Type);
        Assert.Equal("UNIT", cell.Properties["name"]);
        Assert.Equal("7,text", cell.Properties["components"]);
        Assert.Equal(new[] { 5.0, 10.0, 0.0 }, cell.Points.Single());
        Assert.Equal("DGNEC::1::" + cell.Id.ToString("x"), newUnit.InstanceId);
        Assert.Null(app.CommandState.CurrentLocate);
        Assert.Contains(newUnit, DgnUtilities.GetInstance().GetRelatedInstances(area, AreaHasUnit, Schema.GetClass("UNIT"), Connection));
    }

    [Fact]
    public void TheLocateRefusesLinesTextAndCells()
    {
        var app = new ApplicationClass();
        var count = Session.ActiveModel.Elements.Count;
        app.CommandState.StartLocate((ILocateCommandEvents)Internal("PrimitiveLocator", New("UNIT", "Unit 4"), null, Connection));
        app.CommandState.Pick(new Element(Session.ActiveModel.Find(8)), new Point3d());
        Assert.Equal(count, Session.ActiveModel.Elements.Count);
        Assert.Null(app.CommandState.CurrentLocate);
    }

    [Fact]
    public void UtilitiesReadTheVolumeHierarchyFromTheSchema()
    {
        var utilities = new PlantAreaUtilities();
        Assert.True(utilities.IsPlantArea(Schema.GetClass("UNIT")));
        Assert.False(utilities.IsPlantArea(Schema.GetClass("PIPE")));
        Assert.Equal("AREA_CLASS", utilities.GetParentClass("UNIT").Name);
        Assert.Null(utilities.GetParentClass(Schema.GetClass("AREA_CLASS")));
        Assert.Equal("AREA_CLASS", utilities.GetTopPlantAreaClass().Name);
        Assert.Equal(new[] { "UNIT" }, utilities.GetPlantAreaClassesWithGraphics().Cast<IECClass>().Select(c => c.Name));
        Assert.Same(AreaHasUnit, utilities.GetRelationshipToChildClass(Schema.GetClass("AREA_CLASS")));
        Assert.Same(AreaHasUnit, utilities.GetRelationshipToParentClass(Schema.GetClass("UNIT")));
        Assert.True(utilities.CheckIfPlantAreaFileLoaded());
        Assert.True(PlantAreaContentProvider.IsRunningInEditMode);
    }
}
