using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Plant.Utilities;
using BrightIdeasSoftware;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// The plant schema stands in for the one 014 (BMECInstanceManager.GetApplicationSchema, not brought in) hands to
// SchemaUtilities.Initialize. Paths reaching 014 by reflection for config variables or UORs are not run here.
public class PlantUtilitiesTests
{
    static readonly ECSchema Schema = new ECSchema("OpenPlant_3D", 1, 7, "op");
    static readonly ECRelationshipClass HasPort = new ECRelationshipClass("PIPING_COMPONENT_HAS_PORT");

    static ECClass Class(string name, ECClass baseClass, params string[] properties)
    {
        var c = new ECClass(name);
        if (baseClass != null) c.BaseClasses = new IECClass[] { baseClass };
        foreach (var p in properties) c.Add(new ECProperty(p, EC.StringType));
        Schema.AddClass(c);
        return c;
    }

    static IECInstance Attribute(string name, params object[] pairs)
    {
        var c = new ECClass(name);
        for (int i = 0; i < pairs.Length; i += 2) c.Add(new ECProperty((string)pairs[i], pairs[i + 1] is int ? EC.IntegerType : EC.StringType));
        var a = c.CreateInstance();
        for (int i = 0; i < pairs.Length; i += 2) a[(string)pairs[i]].NativeValue = pairs[i + 1];
        return a;
    }

    static void Strings(IECStructValue s, string name, params string[] values)
    {
        var array = (IECArrayValue)s[name];
        for (int i = 0; i < values.Length; i++) array[i].StringValue = values[i];
    }

    static PlantUtilitiesTests()
    {
        var component = Class("PIPING_COMPONENT", null, "NAME", "GUID", "PDX_STATE", "RATING");
        var matrix = new ECClass("TRANSFORMATION_MATRIX_STRUCT", true);
        matrix.Add(new ECProperty("M00", EC.DoubleType));
        component.Add(new ECProperty("TRANSFORMATION_MATRIX", matrix));
        var pipe = Class("PIPE", component, "DESCRIPTION");
        var port = Class("PORT", null, "NAME", "END_PREPARATION", "RATING");
        ((ECProperty)port["RATING"]).CustomAttributes.Add(Attribute("PROPERTY_DISPLAY_STATUS", "GENERAL_STATUS", 0, "ELEMENTINFO_STATUS", 2));
        ((ECProperty)pipe["DESCRIPTION"]).CustomAttributes.Add(Attribute("EXPRESSION", "VALUE", "\"Pipe \" & THIS.NAME"));
        HasPort.Source.Add(component);
        HasPort.Target.Add(port);
        Schema.AddClass(HasPort);

        var jointType = new ECClass("JOINT_TYPE_STRUCT", true);
        foreach (var p in new[] { "JOINT_NAME", "SCRIPT_ASSEMBLY_NAME", "SCRIPT_CLASS_NAME", "SCRIPT_NAMESPACE" }) jointType.Add(new ECProperty(p, EC.StringType));
        jointType.Add(new ECProperty("IS_SPEC_DRIVEN", EC.BooleanType));
        foreach (var p in new[] { "END_PREPARATION_1", "END_PREPARATION_2", "FASTENER", "MATCH_PROPERTY" }) jointType.Add(new ECProperty(p, new ECArrayType(EC.StringType)));
        var mapClass = new ECClass("OpenPlant_3D_JointTypeProperties_Map");
        mapClass.Add(new ECProperty("JOINT_TYPE", new ECArrayType(jointType)));
        var map = mapClass.CreateInstance();
        var joints = (IECArrayValue)map["JOINT_TYPE"];
        var weld = (IECStructValue)joints[0];
        weld["JOINT_NAME"].StringValue = "BUTT_WELD";
        Strings(weld, "END_PREPARATION_1", "BW");
        Strings(weld, "END_PREPARATION_2", "BW");
        Strings(weld, "FASTENER", "WELD");
        Strings(weld, "MATCH_PROPERTY", "RATING");
        var flange = (IECStructValue)joints[1];
        flange["JOINT_NAME"].StringValue = "FLANGED";
        flange["IS_SPEC_DRIVEN"].NativeValue = false;
        Strings(flange, "END_PREPARATION_1", "FF", "RF");
        Strings(flange, "END_PREPARATION_2", "RF");
        Strings(flange, "FASTENER", "GASKET", "BOLT_SET");
        Class("JOINT", null, "NAME").CustomAttributes.Add(map);
        SchemaUtilities.Initialize(Schema);
    }

    static IECInstance New(string className, string name)
    {
        var instance = Schema.GetClass(className).CreateInstance();
        instance["NAME"].StringValue = name;
        return instance;
    }

    static IECRelationshipInstance Relate(IECInstance source, IECInstance target)
    {
        var relationship = (IECRelationshipInstance)HasPort.CreateInstance();
        relationship.Source = source;
        relationship.Target = target;
        return relationship;
    }

    [Fact]
    public void DgnUtilitiesWritesQueriesAndDeletesInstancesThroughChangeSets()
    {
        var dgn = DgnUtilities.GetInstance();
        var connection = dgn.GetDGNConnection();
        var pipe = New("PIPE", "P-100");
        dgn.WriteECInstanceToDgn(pipe, connection);
        Assert.Contains(pipe, dgn.GetInstancesFromDgn("PIPE", connection));
        Assert.DoesNotContain(pipe, dgn.GetInstancesFromDgn(Schema.GetClass("PIPING_COMPONENT"), connection));
        Assert.Contains(pipe, dgn.GetInstancesFromDgn(Schema.GetClass("PIPING_COMPONENT"), connection, true));
        Assert.Same(connection, dgn.GetDGNConnection());

        dgn.DeleteECInstanceFromDgn(pipe, connection);
        Assert.DoesNotContain(pipe, dgn.GetInstancesFromDgn("PIPE", connection));
    }

    [Fact]
    public void DgnUtilitiesLeavesReadOnlyAndReferenceFileInstancesAlone()
    {
        var dgn = DgnUtilities.GetInstance();
        var connection = dgn.GetDGNConnection();
        var pipe = New("PIPE", "P-200");
        dgn.AssosiateECInstanceToElement(pipe, System.IntPtr.Zero, 42, connection);
        Assert.Equal("DGNEC::0::2a", pipe.InstanceId);
        Assert.False(dgn.IsECInstanceFromReferenceFile(pipe));
        pipe.IsReadOnly = true;
        dgn.DeleteECInstanceFromDgn(pipe, connection);
        Assert.Contains(pipe, dgn.GetInstancesFromDgn("PIPE", connection));

        var referenced = New("PIPE", "P-201");
        referenced.InstanceId = "DGNEC::0123456789ab::2a::1";
        Assert.True(dgn.IsECInstanceFromReferenceFile(referenced));
    }

    [Fact]
    public void DgnUtilitiesFindsRelatedAndParentInstances()
    {
        var dgn = DgnUtilities.GetInstance();
        var connection = dgn.GetDGNConnection();
        var pipe = New("PIPE", "P-300");
        var port = New("PORT", "PORT1");
        var relationship = Relate(pipe, port);
        dgn.WriteECInstancesToDgn(new ArrayList { pipe, port, relationship }, connection);

        Assert.Equal(new[] { port }, dgn.GetRelatedInstances(pipe, HasPort, Schema.GetClass("PORT"), connection).ToArray());
        Assert.Equal(new[] { pipe }, dgn.GetParentInstances(port, HasPort, Schema.GetClass("PIPING_COMPONENT"), connection).ToArray());
        dgn.DeleteAllChildRelationships(pipe, HasPort, Schema.GetClass("PORT"), connection);
        Assert.Empty(dgn.GetRelatedInstances(pipe, HasPort, Schema.GetClass("PORT"), connection));
    }

    [Fact]
    public void SchemaUtilitiesAnswersTypesNamesAndFasteners()
    {
        var pipe = New("PIPE", "P-400");
        Assert.True(SchemaUtilities.IsPipingComponent(pipe));
        Assert.False(SchemaUtilities.IsNozzle(pipe));
        Assert.Equal("P-400", SchemaUtilities.GetDisplayNameForECInstance(pipe, true));
        Assert.Equal("PORT", SchemaUtilities.GetDisplayNameForECInstance(Schema.GetClass("PORT").CreateInstance(), true));
        Assert.Equal("NAME", SchemaUtilities.GetBusinessKeyForClass(Schema.GetClass("PIPE")).Name);
        Assert.Equal(new[] { "GASKET", "BOLT_SET" }, SchemaUtilities.GetFastenerListForJoint("FLANGED").Cast<string>());
        Assert.Null(SchemaUtilities.GetFastenerListForJoint("NONE"));
    }

    [Fact]
    public void JointValidationFindsTheJointOfTwoEndPreparationsInEitherOrder()
    {
        JointValidation.Initialize(Schema);
        Assert.Equal("BUTT_WELD", JointValidation.GetJointInfo("BW", "BW").Name);
        Assert.Equal("FLANGED", JointValidation.GetJointInfo("RF", "FF").Name);
        Assert.Null(JointValidation.GetJointInfo("BW", "RF"));
        Assert.False(JointValidation.IsJointSpecDriven("FF", "RF"));
        Assert.True(JointValidation.IsJointSpecDriven("BW", "BW"));
        Assert.Equal(new[] { "BOLT_SET", "GASKET" }, JointValidation.GetFastenerListForJoint("FLANGED").Cast<string>());

        var whereClause = new Hashtable();
        var pipe = New("PIPE", "P-500");
        pipe["RATING"].StringValue = "150";
        var valve = New("PIPE", "P-501");
        valve["RATING"].StringValue = "300";
        JointValidation.GenerateFastenerQuery(pipe, null, valve, null, "BUTT_WELD", ref whereClause);
        Assert.Contains("|150", (string)whereClause["RATING"]);
        Assert.Contains("|300", (string)whereClause["RATING"]);
    }

    [Fact]
    public void AllowPlacementDialogListsTheMismatchedProperties()
    {
        var table = new Hashtable { { "Rating", "150|300" }, { "Broken", "no separator" } };
        using (var dialog = new AllowPlacementDetailDailog(table, "Pipe", "Valve"))
        {
            var list = dialog.Controls.OfType<ListView>().Single();
            Assert.Single(list.Items.Cast<ListViewItem>());
            Assert.Equal(new[] { "Rating", "150", "300" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.Equal("Pipe", list.Columns[1].Text);
            dialog.DisableAllowPlacementButton();
            Assert.False(dialog.Controls.OfType<Button>().Single(b => b.Text == "Allow Placement").Enabled);
            Assert.False(dialog.m_AllowPlacement);
        }
    }

    [Fact]
    public void ConnectivityCheckerCollectsPortsAndReportsUnconvertedComponents()
    {
        var pipe = New("PIPE", "P-600");
        pipe["TRANSFORMATION_MATRIX.M00"].DoubleValue = 1;
        var port = New("PORT", "PORT1");
        var cloned = New("PIPE", "P-601");
        cloned["PDX_STATE"].StringValue = "CLONED";
        var checker = new ConnectivityChecker(new ECInstanceList { pipe, cloned }, new ECInstanceList { Relate(pipe, port) },
            new ECInstanceList(), new ECInstanceList());

        Assert.Equal(new[] { pipe.InstanceId }, checker.ComponentDataList.Keys.Cast<string>());
        Assert.Same(pipe, ((PortData)checker.PortDataList[port.InstanceId]).Component);
        var entry = (ConnectivityReportEntry)checker.ConnectivityReport.Cast<object>().Single();
        Assert.Equal(ConnectivityErrorCodes.InvalidComponent, entry.ErrorCode);
    }

    [Fact]
    public void PresentationFilterShowsHidesOrLocksPerDisplayStatus()
    {
        var filter = new PhysicalModelerPresentationFilter();
        var port = New("PORT", "PORT1");
        var one = new ECInstanceListSet { new ECInstanceList { port } };
        Assert.Equal(PresentationFilterReturnValue.HiddenProperty, filter.FilterProperty("", "", "PlantEnabler", "", "", port["RATING"], one));
        Assert.Equal(PresentationFilterReturnValue.ReadOnlyProperty, filter.FilterProperty("", "", "ECXAttributesEnabler", "", "", port["RATING"], one));
        Assert.Equal(PresentationFilterReturnValue.ReadOnlyProperty, filter.FilterProperty("", "", "PlantEnabler", "", "", port["NAME"], one));
        var other = Attribute("NOT_PLANT", "X", "1");
        Assert.Equal(PresentationFilterReturnValue.ShowProperty, filter.FilterProperty("", "", "ECXAttributesEnabler", "", "", other["X"], one));
    }

    [Fact]
    public void PlantEnablerRegistersTheFilterWithThePropertyManager()
    {
        var enabler = new PlantPropertyManager();
        Assert.Contains(Bentley.Properties.PropertyManager.Instance.PropertyFilters.Cast<object>(), f => f is PhysicalModelerPresentationFilter);
        Assert.Equal(Bentley.Properties.PropertyStatus.Disabled, enabler.GetProperties(new ECInstanceList(), null, default(ECPropertyPane.PropertyCategory)));
        Assert.Same(Schema, enabler.Schema);
    }

    [Fact]
    public void ExpressionEvaluatorFillsPropertiesFromTheirExpressions()
    {
        var pipe = New("PIPE", "P-700");
        new ECExpressionEvaluator("EXPRESSION", "VALUE").Evaluate(Schema.GetClass("PIPE"), pipe);
        Assert.Equal("Pipe P-700", pipe["DESCRIPTION"].StringValue);
    }

    [Fact]
    public void ConvertersAndComparersHandleFractionsAndBadInput()
    {
        Assert.Equal("1+1/2", NominalSizeConverter.ToFraction(1.5));
        Assert.Equal("3/4in", NominalSizeConverter.ToFraction("0.75in"));
        string trailing = "";
        Assert.Equal(1.5, NominalSizeConverter.ToDouble("1+1/2in", ref trailing));
        Assert.Equal("in", trailing);
        Assert.Equal(0, Converter.ToDouble("12a"));
        Assert.Equal(-1, new DoubleComparer().Compare("2", "10"));
        Assert.Equal(1, new Bentley.Plant.Utilities.StringComparer().Compare("2", "10"));
    }

    [Fact]
    public void ListViewShowsInstanceValuesAndRelatedData()
    {
        using (var view = new EnhancedECListView2(Schema.GetClass("PIPE")))
        {
            var pipe = New("PIPE", "P-800");
            var column = new OLVColumn { Tag = new ECPropertyData(Schema.GetClass("PIPE"), Schema.GetClass("PIPE")["NAME"]) };
            Assert.Equal("P-800", view.GetPropertyValueFromECInstance(pipe, column));
            Assert.Equal("", view.GetPropertyValueFromECInstance("not an instance", column));
        }
    }

    [Fact]
    public void InstanceChangeHookAnswersChangesOfItsConnectionOnly()
    {
        var connection = DgnUtilities.GetInstance().GetDGNConnection();
        var hook = new InstanceChangeEventHook(connection);
        var args = new InstanceChangedEventArgs(connection, ChangeClassification.Modified);
        args.InstanceChangeRecords.Add(new InstanceChangeRecord(ChangeClassification.Modified, New("PIPE", "P-900"), null));
        int code = 0;
        Assert.True(hook.EventCallback(InstanceChangedEvent.ApplicationKey, 1, new InstanceChangedEvent(args), ref code));
        var deleted = new InstanceChangedEventArgs(connection, ChangeClassification.Deleted);
        Assert.False(hook.EventCallback(InstanceChangedEvent.ApplicationKey, 1, new InstanceChangedEvent(deleted), ref code));
        var elsewhere = new InstanceChangedEventArgs(new Bentley.ECSystem.Repository.RepositoryConnection("other"), ChangeClassification.Modified);
        Assert.False(hook.EventCallback(InstanceChangedEvent.ApplicationKey, 1, new InstanceChangedEvent(elsewhere), ref code));
    }

    [Fact]
    public void ComponentViewToolbarShowsItsButtonsWithoutTheMechanicalApi()
    {
        using (var toolbar = new ComponentViewToolbar())
        {
            var buttons = toolbar.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripButton>().ToList();
            Assert.Equal(new[] { "Zoom", "Isolate", "Highlight", "Select" }, buttons.Select(b => b.Text));
            Assert.All(buttons, b => Assert.NotNull(b.Image));
            toolbar.Zoom = true;
            toolbar.AddComponentToFeaturedView(New("PIPE", "P-1000"));
            Assert.True(toolbar.Zoom);
        }
    }
}
