/*
 * A static constructor builds one shared schema with its classes and writes a CS150 and an SS300
 * spec into a temp folder. It then initializes SchemaUtilities with the schema, sets the active
 * design file's config variables and loads the DGN plugin and join assemblies. Tests make
 * instances with New, wrap a property value in Context as the pane would, and call the converters
 * directly. Other tests go through host typeconverter key-ins, whose printed output they check.
 * Schema and session are set up once, so every test in the class shares them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Plant.TypeConverters;
using Bentley.Plant.Utilities;
using HostStandIn;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// The converters as the property pane uses them (014's SetUpTypeConverters registers them by extended type): the pane
// asks a converter for the standard values and the display string of a property value, through a context whose
// descriptor holds the value. The plant schema stands in for the one 014 hands to SchemaUtilities.Initialize; config
// variables come through 014, the DGN through 003's provider, loaded as the start loads them.
public class TypeConverterTests
{
    /// <summary>
    /// Classes are added to this schema only in the static constructor, before
    /// SchemaUtilities.Initialize receives it.
    /// </summary>
    static readonly ECSchema Schema = new ECSchema("OpenPlant_3D", 1, 7, "op");
    static readonly string Specs = Path.Combine(Path.GetTempPath(), "h11specs" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Converters reach the property value only through PropertyDescriptor. Every other member
    /// returns null, true or does nothing.
    /// </summary>
    class Context : ITypeDescriptorContext
    {
        public Context(IECPropertyValue value) { PropertyDescriptor = new ECEnumerablePropertyDescriptor(value.Property.Name, new[] { value }); }
        public PropertyDescriptor PropertyDescriptor { get; }
        public IContainer Container => null;
        public object Instance => null;
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => null;
    }

    static ECClass Class(string name, params string[] properties)
    {
        var c = new ECClass(name);
        // Names ending in _DIAMETER, and DEPTH, become doubles, and every other name becomes a
        // string. For example, MAIN_DIAMETER is a double but MAIN_WIDTH is a string.
        foreach (var p in properties) c.Add(new ECProperty(p, p.EndsWith("_DIAMETER") || p == "DEPTH" ? EC.DoubleType : EC.StringType));
        Schema.AddClass(c);
        return c;
    }

    static TypeConverterTests()
    {
        // Creating Specs\pw also creates Specs, so the later CreateDirectory(Specs) finds it there
        // and does nothing.
        Directory.CreateDirectory(Path.Combine(Specs, "pw"));
        File.WriteAllText(Path.Combine(Specs, "pw", "bin\\pwc.exe"), "");
        Directory.CreateDirectory(Specs);
        // Rows are written out of order (10 before 4, 75 before 50, 400 before 300). The expected
        // lists come back ascending by number: 4, 10, 100 rather than text order.
        File.WriteAllText(Path.Combine(Specs, "CS150"), "PIPE NOMINAL_DIAMETER=10 STANDARD=B36.10\nPIPE NOMINAL_DIAMETER=4 STANDARD=B36.10\n" +
            "CABLETRAY_COMPONENT NOMINAL_DIAMETER=100 DEPTH=75\nCABLETRAY_COMPONENT NOMINAL_DIAMETER=100 DEPTH=50\nhvac ROUND_DUCT MAIN_DIAMETER=400\nhvac ROUND_DUCT MAIN_DIAMETER=300\nhvac RECT_DUCT MAIN_WIDTH=600 MAIN_HEIGHT=250\n");
        // One pipe size, 6, which the reset test expects after switching a line to SS300.
        File.WriteAllText(Path.Combine(Specs, "SS300"), "PIPE NOMINAL_DIAMETER=6\n");
        Class("PIPING_NETWORK_SYSTEM", "NAME", "SPECIFICATION", "NOMINAL_DIAMETER");
        Class("CABLETRAY", "NAME", "SPECIFICATION", "NOMINAL_DIAMETER", "DEPTH");
        Class("HVAC_NETWORK_SYSTEM", "NAME", "SPECIFICATION", "MAIN_DIAMETER", "MAIN_WIDTH");
        // END_PREP_MAP gets no properties through Class. Its two properties carry display labels:
        // the plain lookup converter lists the names BW and FF, and the UseDL variant lists the
        // labels.
        var map = Class("END_PREP_MAP");
        map.Add(new ECProperty("BW", EC.StringType) { DisplayLabel = "Butt weld" });
        map.Add(new ECProperty("FF", EC.StringType) { DisplayLabel = "Flat face" });
        // PORT.END_PREPARATION carries this attribute, which names END_PREP_MAP as the class
        // holding its values.
        var pointer = new ECClass("LOOKUP_VALUE_MAP_POINTER");
        pointer.Add(new ECProperty("LOOKUP_VALUE_MAP_CLASS", EC.StringType));
        var attribute = pointer.CreateInstance();
        attribute["LOOKUP_VALUE_MAP_CLASS"].StringValue = "END_PREP_MAP";
        var port = Class("PORT", "END_PREPARATION");
        ((ECProperty)port["END_PREPARATION"]).CustomAttributes.Add(attribute);
        SchemaUtilities.Initialize(Schema);
        Session.Reset();
        // PW_WORKFLOW_Iso is the variable named by PROJECTWISE_ISOMETRIC_WORKFLOW_NAME=Iso. Its
        // value Draft;Approved is the list PWDesignStateTypeConverter is expected to return.
        Session.ActiveFile = DesignFile.Parse($"config OPM_DIR_SPECS = {Specs}\nconfig OPM_SPECPLUGIN_CURRENTSOURCE = OPM\nconfig PWDIR = {Specs}/pw/\n" +
            "config PW_DATASOURCE = pw:Plant\nconfig PW_WORKFLOW_Iso = Draft;Approved\nconfig PROJECTWISE_ISOMETRIC_WORKFLOW_NAME = Iso", Path.Combine(Specs, "plant.dgn"));
        Session.LoadAssembly(typeof(Bentley.DGNECPlugin.DgnECPersistence).Assembly);
        Session.LoadAssembly(typeof(Host.Joins.TypeConverterJoin).Assembly);
    }

    /// <summary>
    /// Every class used with this helper has NAME. SPECIFICATION is set only when a spec is given.
    /// </summary>
    static IECInstance New(string className, string name, string spec = null)
    {
        var instance = Schema.GetClass(className).CreateInstance();
        instance["NAME"].StringValue = name;
        if (spec != null) instance["SPECIFICATION"].StringValue = spec;
        return instance;
    }

    /// <summary>
    /// Each standard value is turned to a string, so numeric and text lists compare alike.
    /// </summary>
    static string[] Values(TypeConverter converter, IECPropertyValue value) =>
        converter.GetStandardValues(new Context(value)).Cast<object>().Select(v => v.ToString()).ToArray();

    [Fact]
    public void ConvertersListTheValuesOfTheirProperty()
    {
        // a fresh start: the spec reader not made yet
        typeof(DatabaseUtilities).GetField("m_SpecReader", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var line = New("PIPING_NETWORK_SYSTEM", "L-2", "CS150");
        Assert.Equal(new[] { "CS150", "SS300" }, Values(new SpecificationTypeConverter(), line["SPECIFICATION"]));
        // 4 and 10 come from the pipe rows, and 100 from the tray rows.
        Assert.Equal(new[] { "4", "10", "100" }, Values(new NominalDiameterTypeConverter(), line["NOMINAL_DIAMETER"]));

        var tray = New("CABLETRAY", "T-1", "CS150");
        tray["NOMINAL_DIAMETER"].StringValue = "100";
        // With the tray's size set to 100, only the depths of the size 100 tray rows are listed.
        Assert.Equal(new[] { "50", "75" }, Values(new DepthTypeConverter(), tray["DEPTH"]));
        var hvac = New("HVAC_NETWORK_SYSTEM", "H-1", "CS150");
        Assert.Equal(new[] { "300", "400" }, Values(new HVACMainDiameterTypeConverter(), hvac["MAIN_DIAMETER"]));
        // The width comes from the RECT_DUCT row, MAIN_WIDTH=600.
        Assert.Equal(new[] { "600" }, Values(new HVACWidthTypeConverter(), hvac["MAIN_WIDTH"]));

        var end = Schema.GetClass("PORT").CreateInstance()["END_PREPARATION"];
        Assert.Equal(new[] { "BW", "FF" }, Values(new ValueMapLookupTypeConverter(), end));
        Assert.Equal(new[] { "Butt weld", "Flat face" }, Values(new ValueMapLookupTypeConverterUseDL(), end));
    }

    [Fact]
    public void PipelinesOfTheDesignFileAreListedOnceWrittenThoughAskedBeforeTheSchemaWasInIt()
    {
        // Before anything is written the list is empty, so "values: " is followed directly by the
        // newline.
        Assert.Contains("values: " + Environment.NewLine, Session.RunKeyin("host typeconverter PipeLineTypeConverter PIPING_NETWORK_SYSTEM NAME"));
        Session.RunKeyin("host plant write PIPING_NETWORK_SYSTEM NAME=L-2");
        Session.RunKeyin("host plant write PIPING_NETWORK_SYSTEM NAME=L-1");
        // Written L-2 first, yet listed L-1, L-2.
        Assert.Contains("values: L-1, L-2", Session.RunKeyin("host typeconverter PipeLineTypeConverter PIPING_NETWORK_SYSTEM NAME"));
    }

    [Fact]
    public void ChangingTheSpecificationResetsTheSizeAndDepth()
    {
        // The key-in gives the converter, class and property, then starting values, then the
        // change after SET. Moving from SS300 to CS150 replaces size 6, which CS150 lacks, with
        // CS150's first size, 4.
        Assert.Contains("reset: NOMINAL_DIAMETER: 6 -> 4", Session.RunKeyin("host typeconverter NominalDiameterTypeConverter PIPING_NETWORK_SYSTEM NOMINAL_DIAMETER SPECIFICATION=SS300 NOMINAL_DIAMETER=6 SET SPECIFICATION=CS150"));
        // a second line on the spec the list was filled for still hears its spec change
        Assert.Contains("reset: NOMINAL_DIAMETER: 4 -> 6", Session.RunKeyin("host typeconverter NominalDiameterTypeConverter PIPING_NETWORK_SYSTEM NOMINAL_DIAMETER SPECIFICATION=CS150 NOMINAL_DIAMETER=4 SET SPECIFICATION=SS300"));
        // Depth 20 is not in CS150's size 100 tray list, so it resets to the first listed depth,
        // 50.
        Assert.Contains("reset: DEPTH: 20 -> 50", Session.RunKeyin("host typeconverter DepthTypeConverter CABLETRAY DEPTH SPECIFICATION=SS300 NOMINAL_DIAMETER=100 DEPTH=20 SET SPECIFICATION=CS150"));
    }

    [Fact]
    public void TypedValuesFallBackToTheListOrAreRefused()
    {
        var line = New("PIPING_NETWORK_SYSTEM", "L-4", "CS150");
        var spec = line["SPECIFICATION"];
        // An unknown typed spec such as XX keeps the current value CS150, while a listed spec is
        // accepted.
        Assert.Equal("CS150", new SpecificationTypeConverter().ConvertFromString(spec, null, 0, null, "XX"));
        Assert.Equal("SS300", new SpecificationTypeConverter().ConvertFromString(spec, null, 0, null, "SS300"));
        // The unit text after the number is dropped: "12 in" gives 12.0.
        Assert.Equal(12.0, new NominalDiameterTypeConverter().ConvertFrom(null, null, "12 in"));

        var hvac = new HVACMainDiameterTypeConverter();
        // The HVAC converter offers no list for a non-hvac property such as a pipe line's
        // NOMINAL_DIAMETER.
        Assert.False(hvac.GetStandardValuesSupported(new Context(line["NOMINAL_DIAMETER"])));
        // Empty text converts to 0.0.
        Assert.Equal(0.0, hvac.ConvertFrom(null, null, ""));

        var end = Schema.GetClass("PORT").CreateInstance()["END_PREPARATION"];
        var map = new ValueMapLookupTypeConverter();
        // ConvertTo shows a name's label, and ConvertFrom maps a label back to its name. A label
        // not in the map gives an empty string.
        Assert.Equal("Flat face", map.ConvertTo(new Context(end), null, "FF", typeof(string)));
        Assert.Equal("FF", map.ConvertFrom(new Context(end), null, "Flat face"));
        Assert.Equal("", map.ConvertFrom(new Context(end), null, "Socket"));

        Assert.Equal("Draft", new PWDesignStateTypeConverter().ConvertFromString(line["NAME"], null, 0, null, "Draft"));   // typed before the list was asked
        var states = new PWDesignStateTypeConverter();
        // Listing the values loads Draft and Approved from the workflow config variable.
        Assert.Equal(new[] { "Draft", "Approved" }, Values(states, line["NAME"]));
        Assert.Equal("Approved", states.ConvertFromString(line["NAME"], null, 0, null, "Approved"));
        // Once the list is loaded, a state outside it throws ArgumentException.
        Assert.Throws<ArgumentException>(() => states.ConvertFromString(line["NAME"], null, 0, null, "Released"));
    }
}
