/*
 * Covers the mechanical API's configuration, schema, messages, licensing, persistence, equipment
 * nozzles, converters, fitting rules and match tool. The static constructor runs once for the
 * whole partial class. It resets the session, loads the DGN EC plugin, writes a uniquely named
 * design file and opens it. That file points at the schema and workspace folders beside the test
 * binaries and adds the spec lines from JobsDesignFile, so every test in both halves works on that
 * one file. CallByName calls a public method by reflection, picking the overload from the runtime
 * types of the arguments.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using HostStandIn;
using Xunit;

// BMECApi and BMECInstanceManager are singletons: the tests share one design file that names the shipped schema.
public partial class MechanicalTests
{
    static MechanicalTests()
    {
        Session.Reset();
        Session.LoadAssembly(typeof(Bentley.DGNECPlugin.DgnECPersistence).Assembly);   // the DGN EC plugin, as the host loads it
        var designFile = Path.Combine(Path.GetTempPath(), "014tests" + Guid.NewGuid().ToString("N") + ".dgn.txt");   // a file the DGN connection names
        // The schema and workspace folders come from the test binaries' folder, the workspace path
        // ends in a separator, and the elbow angle tolerance is set to 0.5.
        File.WriteAllText(designFile, "config OPM_DIR_SCHEMAS = " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas") +
            "\nconfig OPM_DIR_WORKSPACE_SYSTEM = " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workspace") + Path.DirectorySeparatorChar +
            "\nconfig OPM_PRIMARY_SCHEMA = BuildingMechanical.01.00\nconfig OPM_SUPPLEMENTAL_SCHEMA = JointTypeMap.01.00\nconfig OPM_TRIMMED_ELBOW_ANGLE_TOL = 0.5\n" + JobsDesignFile());
        Session.OpenDesignFile(designFile);
    }

    static object CallByName(string typeName, string method, object target, params object[] args) =>
        Assembly.Load("Bentley.Building.Mechanical.Api").GetType(typeName).GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(target, args);

    [Fact]
    public void FindConfigVariableNameAnswersByNameAsSpecReaderAsks()
    {
        // Called by reflection, the function returns the tolerance as its raw text "0.5"; an
        // undefined variable gives an empty string.
        Assert.Equal("0.5", CallByName("Bentley.Building.Mechanical.Api.BMECInstanceManager", "FindConfigVariableName", null, "OPM_TRIMMED_ELBOW_ANGLE_TOL"));
        Assert.Equal("", BMECInstanceManager.FindConfigVariableName("OPM_NOT_DEFINED"));
    }

    [Fact]
    public void TheDimConversionFactorReadsACommaAsTheDecimalSeparator()
    {
        // The comma decimal 25,4 has to read as 25.4; finally removes the variable so the other
        // tests sharing this file do not see it.
        Session.ActiveFile.ConfigVariables["OPM_SPECPLUGIN_OPM_DIM_CONVERSIONFACTOR"] = "25,4";   // as a comma locale writes it
        try { Assert.Equal(25.4, BMECApi.Instance.GetDimConversionFactor(), 9); }
        finally { Session.ActiveFile.ConfigVariables.Remove("OPM_SPECPLUGIN_OPM_DIM_CONVERSIONFACTOR"); }
    }

    [Fact]
    public void SchemaOfTheConfigVariablesGivesInstancesWithDefaultsAndPaneConverters()
    {
        var manager = BMECInstanceManager.Instance;
        Assert.Equal("BuildingMechanical", manager.Schema.Name);
        // Created by reflection, a new PIPE has the id "new instance" and a nominal diameter of
        // 0.0; an unknown class gives null.
        var pipe = (IECInstance)CallByName("Bentley.Building.Mechanical.Api.BMECInstanceManager", "CreateECInstance", manager, "PIPE");
        Assert.Equal("new instance", pipe.InstanceId);
        Assert.Equal(0.0, pipe["NOMINAL_DIAMETER"].DoubleValue);
        Assert.Null(manager.CreateECInstance("NO_SUCH_CLASS"));
        // The schema's HEAD_TYPE_LIST extended type is registered with the pane as
        // HeadTypeConverter.
        Assert.Equal(typeof(HeadTypeConverter), ECPropertyPane.GetExtendedTypeInfo("HEAD_TYPE_LIST").TypeConverter);
    }

    [Fact]
    public void MessagesFromOtherPartsReachTheMessageCenter()
    {
        // A warning from another part reaches the host's messages as the message, a dash and then
        // the detail.
        Bentley.Plant.Utilities.WorkspaceUtilities.DisplayWarningMessage("pipe too short", "PIPE 7");
        Assert.Contains("pipe too short - PIPE 7", Session.Messages);
        Assert.Equal("Straight Tap", BMECApi.Instance.GetLocalizedString("StraightTap"));
        // A key that is missing comes back wrapped in XX- and -XX.
        Assert.Equal("XX-NoSuchKey-XX", BMECApi.Instance.GetLocalizedString("NoSuchKey"));
    }

    [Fact]
    public void MarkFeatureIsRefusedByTheLicenceClient()
    {
        // With no licence server, marking a feature only posts a licence client message naming the
        // feature; a string that is not a GUID throws FormatException.
        OPMCommon.FeaturesID.MarkFeature("0b5a4a3c-1e49-4f4d-9d3d-3b8a5d2a0f11", "key", "value");
        Assert.Contains(Session.Messages, m => m.StartsWith("licence client: no licence server, feature 0b5a4a3c"));
        Assert.Throws<FormatException>(() => new BMECApi().MarkFeature("not a guid"));
    }

    [Fact]
    public unsafe void CreatingAnObjectPersistsItsInstanceAndRaisesTheEvent()
    {
        var api = BMECApi.Instance;
        IECInstance persisted = null;
        InstancePersistedReason reason = InstancePersistedReason.UnKnown;
        // The handler keeps the last persisted instance and its reason.
        api.PostGraphicsInstancePersistedEvent += (s, i, r) => { persisted = i; reason = r; };
        Assert.NotNull(BMECInstanceManager.Instance.Schema);
        var pipe = BMECInstanceManager.Instance.CreateECInstance("PIPE");
        pipe["SPECIFICATION"].StringValue = "CS150";
        // The schema is imported into the DGN before Create, so the pipe can be persisted there
        // and read back below.
        Host.Joins.MechanicalJoin.ImportSchema();
        Assert.Equal(0, new BMECObject(pipe).Create());
        Assert.Same(pipe, persisted);
        Assert.Equal(InstancePersistedReason.Created, reason);
        // The instance is found again through its element ref in the active model, with its
        // SPECIFICATION intact.
        Assert.Equal("CS150", api.FindInstance(api.GetElementRef(pipe), Mdl.mdlModelRef_getActive())["SPECIFICATION"].StringValue);   // read back from the DGN
    }

    // A storage tank's script (015's StorageTank) creates two nozzles; the spec A1-OPM they name gives their row.
    [Fact]
    public void WritingAnEquipmentsScriptNozzlesCreatesTheNozzlesItsScriptGives()
    {
        var schema = (Bentley.ECObjects.Schema.ECSchema)BMECInstanceManager.Instance.Schema;
        // The schema is a shared singleton, so the tank, nozzle and relationship classes are added
        // only when STORAGE_TANK is not yet there.
        if (null == schema.GetClass("STORAGE_TANK"))
        {
            var creation = new Bentley.ECObjects.Schema.ECClass("CREATION_ATTRIBUTE");
            foreach (var p in new[] { "ASSEMBLY_NAME", "NAMESPACE", "CLASS_NAME" }) creation.Add(new Bentley.ECObjects.Schema.ECProperty(p, Bentley.ECObjects.ECObjects.StringType));
            var attribute = creation.CreateInstance();
            // The creation attribute names the assembly, namespace and class that give the tank
            // its script.
            attribute["ASSEMBLY_NAME"].StringValue = "Bentley.Building.Mechanical.ComponentLibrary";
            attribute["NAMESPACE"].StringValue = "Bentley.Building.Mechanical.ComponentLibrary.Equipment";
            attribute["CLASS_NAME"].StringValue = "StorageTank";
            var tankClass = new Bentley.ECObjects.Schema.ECClass("STORAGE_TANK", schema.GetClass("PLANT_BASE_OBJECT"), false);
            tankClass.CustomAttributes.Add(attribute);
            foreach (var p in "DIAMETER HEIGHT BASEHEIGHT BASEDIAMETER".Split(' '))
                tankClass.Add(new Bentley.ECObjects.Schema.ECProperty(p, Bentley.ECObjects.ECObjects.DoubleType));
            schema.AddClass(tankClass);
            var nozzleClass = new Bentley.ECObjects.Schema.ECClass("NOZZLE", schema.GetClass("PLANT_BASE_OBJECT"), false);
            foreach (var p in "NUMBER LENGTH SPECIFICATION NOMINAL_DIAMETER".Split(' '))
                nozzleClass.Add(new Bentley.ECObjects.Schema.ECProperty(p, Bentley.ECObjects.ECObjects.StringType));
            schema.AddClass(nozzleClass);
            schema.AddClass(new Bentley.ECObjects.Schema.ECRelationshipClass("EQUIPMENT_HAS_NOZZLE"));
        }
        // The A1-OPM spec file holds the nozzle row, with nominal diameter 8 and length 30.
        File.WriteAllText(Path.Combine(Session.ActiveFile.ConfigVariables["OPM_DIR_SPECS"], "A1-OPM"), "NOZZLE NOMINAL_DIAMETER=8 LENGTH=30\n");
        var api = Host.Joins.MechanicalJobsJoin.Api;
        Host.Joins.MechanicalJoin.ImportSchema();
        var tank = BMECInstanceManager.Instance.CreateECInstance("STORAGE_TANK");
        tank["DIAMETER"].DoubleValue = 100;
        tank["HEIGHT"].DoubleValue = 200;
        tank["BASEHEIGHT"].DoubleValue = 5;
        tank["BASEDIAMETER"].DoubleValue = 110;
        Assert.Equal(0, new BMECObject(tank).Create());   // the tank placed, then its nozzles written
        api.WriteEquipmentScriptNozzles(tank);
        var nozzles = Output(() => Host.Joins.DgnECPluginJoin.Query("NOZZLE")).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, nozzles.Count(l => l.StartsWith("DGNEC::")));
        // Both nozzles are related to the tank, numbered 14 and 25; sorting keeps the check apart
        // from the order they come back in.
        Assert.Equal(new[] { "14", "25" }, api.GetRelatedInstances(tank, "EQUIPMENT_HAS_NOZZLE").Select(n => n["NUMBER"].StringValue).OrderBy(n => n));
    }

    [Fact]
    public void PortsOf016GetTheirInstanceFrom014()
    {
        Assert.NotNull(BMECInstanceManager.Instance.Schema);
        // A port component built by another part takes its instance from this schema's FLUID_PORT
        // class.
        Assert.Equal("FLUID_PORT", new Bentley.Building.Mechanical.Components.FluidPort().Instance.ClassDefinition.Name);
    }

    [Fact]
    public void PaneConvertersOfferTheirListsAndRefuseNoValue()
    {
        var converter = new HeadTypeConverter();
        // The converter offers the HEADTYPES list entry for entry, and a null string is refused
        // with a validation error.
        Assert.Equal(OPMCommon.OPMConstantLists.HEADTYPES.Count, converter.GetStandardValues(null).Count);
        Assert.Throws<Bentley.ECObjects.ECObjectsException.Validation>(() => converter.ConvertFromString(null, null, 0, null, (string)null));
    }

    [Fact]
    public void AutoFittingRulesGiveTheBendClassForTheAngle()
    {
        var manager = BMECApi.Instance.FittingManager;
        // Initialize runs before any lookup; 90 degrees with LONG gives the long-radius elbow
        // class, and 60 degrees gives an empty string.
        manager.Initialize();
        Assert.Equal("PIPE_ELBOW_90_DEGREE_LONG_RADIUS", manager.GetBendRuleClass(90.0, "LONG"));
        Assert.Equal("", manager.GetBendRuleClass(60.0, "LONG"));
    }

    [Fact]
    public void MatchToolCopiesTheMatchOptionsPropertiesOfItsDiscipline()
    {
        Assert.NotNull(BMECInstanceManager.Instance.Schema);
        var source = BMECInstanceManager.Instance.CreateECInstance("PIPE");
        var target = BMECInstanceManager.Instance.CreateECInstance("PIPE");
        source["SPECIFICATION"].StringValue = "SS300";
        source["LINENUMBER"].StringValue = "L-1";
        source["LENGTH"].DoubleValue = 5;
        var tool = new BMECInstanceMatchTool { Source = source, Target = target };
        List<string> matched = new List<string>(), queried = new List<string>();
        // The Piping match options copy SPECIFICATION to the target and list it as queried, while
        // LENGTH stays null.
        Assert.Equal(MatchStatus.MatchesFound, tool.FindMatches("Piping", matched, queried));
        Assert.Equal("SS300", target["SPECIFICATION"].StringValue);
        Assert.True(target["LENGTH"].IsNull);
        Assert.Equal(new[] { "SPECIFICATION" }, queried);
        // A second run finds nothing left to copy, and an empty discipline is a parameter error.
        Assert.Equal(MatchStatus.NoDifference, tool.FindMatches("Piping", matched, queried));
        Assert.Equal(MatchStatus.ParameterError, tool.FindMatches("", matched, queried));
    }
}
