/*
 * These tests write a spec folder in a fresh temp directory and point the active design file at it
 * through config variables. CS150 holds pipe, valve, cable tray and hvac rows, and SS300 is empty.
 * SpecReader is then checked for its connections and their caching, the value lists it reads from
 * the spec, and how it fills an instance from a spec row. The class also serves as an event hook,
 * so one test can count the preferences-loaded callbacks that GetSpecs raises.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using HostStandIn;
using Xunit;

// SpecReader reads config variables through 014 (BMECInstanceManager.FindConfigVariableName, by name): the design file's.
public class SpecReaderTests : IEventHookHandler
{
    /// <summary>
    /// The Guid suffix gives every test class instance its own folder, and xUnit makes one instance
    /// per test.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "specs" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Counts EventCallback calls. Only ValueListsComeFromTheSpec registers the hook, so the count
    /// stays zero in the other tests.
    /// </summary>
    int prefsLoaded;

    public SpecReaderTests()
    {
        Directory.CreateDirectory(dir);
        // Each row is an optional hvac tag, a class name, then NAME=value pairs. The pipe rows
        // differ in size and schedule (2/40 and 4/80), and the tray rows differ only in DEPTH (50
        // and 75).
        File.WriteAllText(Path.Combine(dir, "CS150"),
            "# spec CS150\nPIPE NOMINAL_DIAMETER=2 STANDARD=B36.10 SCHEDULE=40\nPIPE NOMINAL_DIAMETER=4 STANDARD=B36.10 SCHEDULE=80\n" +
            "GATE_VALVE NOMINAL_DIAMETER=2 STANDARD=API600\nCABLETRAY_COMPONENT NOMINAL_DIAMETER=100 DEPTH=50\nCABLETRAY_COMPONENT NOMINAL_DIAMETER=100 DEPTH=75\n" +
            "hvac ROUND_DUCT MAIN_DIAMETER=300 GAUGE=20\nhvac ROUND_DUCT MAIN_DIAMETER=400 GAUGE=18\n");
        // The spec is empty but is still expected among the names GetSpecs returns.
        File.WriteAllText(Path.Combine(dir, "SS300"), "");
        Session.Reset();
        // Three settings are read: the spec folder, the current source OPM, and a PDW folder under
        // dir\pdw, which the connection test uses after switching source.
        Session.ActiveFile = DesignFile.Parse($"config OPM_DIR_SPECS = {dir}\nconfig OPM_SPECPLUGIN_CURRENTSOURCE = OPM\nconfig OPM_SPECPLUGIN_PDW_SPECFOLDER = {dir}\\pdw");
    }

    /// <summary>
    /// Only events for this application type reach EventCallback.
    /// </summary>
    public string[] ApplicationTypes => new[] { "StandPrefsLoaded.APPLICATION" };
    /// <summary>
    /// Ignores its arguments, counts the call and returns true.
    /// </summary>
    public bool EventCallback(string application, int hookCode, object args, ref int returnCode) { prefsLoaded++; return true; }

    [Fact]
    public void ConnectionsAreOpenedPerSourceAndCached()
    {
        var reader = new Bentley.Plant.SpecReader.SpecReader();
        var connection = reader.GetConnection("CS150");
        // With source OPM, the connection's source file is the spec name joined to OPM_DIR_SPECS.
        Assert.Equal("Bentley.Catalog.OpenPlantPhysical.ECPluginSource", connection.ECPluginId);
        var source = connection.ConnectionInfo.Fields.Single(f => f.Name == "ConnectionFieldSourceFiles").Value;
        Assert.Equal(dir + "\\CS150", source);
        // The same spec with null criteria returns the cached connection object. Criteria carrying
        // SPEC_NAME make GetConnection return null.
        Assert.Same(connection, reader.GetConnection("CS150", null));
        Assert.Null(reader.GetConnection("CS150", new Hashtable { { "SPEC_NAME", "x" } }));
        reader.ClearSpecCache();
        // After ClearSpecCache the next request builds a new connection object.
        Assert.NotSame(connection, reader.GetConnection("CS150"));

        // Changing this config variable on the live file is enough to switch the plugin id and the
        // folder, giving dir\pdw\CS150.
        Session.ActiveFile.ConfigVariables["OPM_SPECPLUGIN_CURRENTSOURCE"] = "PDW";
        var pdw = reader.GetConnection("CS150");
        Assert.Equal("Bentley.Catalog.AutoPLANT.ECPluginSource", pdw.ECPluginId);
        Assert.Equal(dir + "\\pdw\\CS150", pdw.ConnectionInfo.Fields[0].Value);
    }

    [Fact]
    public void ValueListsComeFromTheSpec()
    {
        var reader = new Bentley.Plant.SpecReader.SpecReader();
        EventHookManager.RegisterEventHook(this);
        // Unregistering in finally keeps a failed assertion from leaving the hook registered. Both
        // file names come back, the empty SS300 included.
        try { Assert.Equal(new object[] { "CS150", "SS300" }, reader.GetSpecs(null).ToArray()); }
        finally { EventHookManager.UnregisterEventHook(this); }
        // GetSpecs raised the preferences-loaded event exactly once.
        Assert.Equal(1, prefsLoaded);
        // Sizes are the distinct NOMINAL_DIAMETER values of the non-hvac rows: 2 from the pipe and
        // the valve, 4, then 100 from both tray rows. The hvac rows use MAIN_DIAMETER, so they add
        // nothing.
        Assert.Equal(new object[] { "2", "4", "100" }, reader.GetSizes("CS150").ToArray());
        // Size 2 matches the pipe row (B36.10) and the valve row (API600).
        Assert.Equal(new object[] { "B36.10", "API600" }, reader.GetStandards("CS150", "2").ToArray());
        // A CLASS.PROPERTY name narrows the search to one class. Only tray rows with diameter 100
        // match, giving 50 and 75.
        Assert.Equal(new object[] { "50", "75" }, reader.GetValuesByStringQuery("CS150", "CABLETRAY_COMPONENT.DEPTH", "[NOMINAL_DIAMETER] = 100").ToArray());
        // Both conditions must hold, so only the size 4 pipe row gives its schedule, 80.
        Assert.Equal(new object[] { "80" }, reader.GetValues("CS150", "SCHEDULE", "[NOMINAL_DIAMETER] = 4 AND [STANDARD] = B36.10").ToArray());
        // An ECQuery on PIPE with no condition matches both pipe rows, giving 40 and 80.
        Assert.Equal(new object[] { "40", "80" }, reader.GetValues("CS150", "SCHEDULE", new Bentley.EC.Persistence.Query.ECQuery(new IECClass[] { new ECClass("PIPE") })).ToArray());
        // The HVAC calls read only hvac-tagged rows. GAUGE for diameter 400 is 18.
        Assert.Equal(new object[] { "300", "400" }, reader.GetHVACSizes("CS150", "MAIN_DIAMETER").ToArray());
        Assert.Equal(new object[] { "18" }, reader.GetHVACValuesByStringQuery("CS150", "GAUGE", "[MAIN_DIAMETER] = 400").ToArray());
        // An empty spec name gives an empty list, not an exception.
        Assert.Empty(reader.GetSizes(""));
    }

    [Fact]
    public void InstanceIsUpdatedFromItsSpec()
    {
        var pipe = new ECClass("PIPE");
        foreach (var name in new[] { "SPECIFICATION", "NOMINAL_DIAMETER", "SCHEDULE" })
            pipe.Add(new ECProperty(name, ECObjects.StringType));
        // SCHEDULE is left unset so the update has something to fill.
        var instance = pipe.CreateInstance();
        instance["SPECIFICATION"].StringValue = "CS150";
        instance["NOMINAL_DIAMETER"].StringValue = "4";
        var reader = new Bentley.Plant.SpecReader.SpecReader();
        // Spec CS150 with size 4 matches the row with SCHEDULE=80. The same instance comes back
        // with that value written into it.
        Assert.Same(instance, reader.UpdateInstanceFromSpec(instance));
        Assert.Equal("80", instance["SCHEDULE"].StringValue);
        instance["NOMINAL_DIAMETER"].StringValue = "6";
        // CS150 has no size 6 pipe row, so the update returns null.
        Assert.Null(reader.UpdateInstanceFromSpec(instance));
        // PSDS project database: no ODBC data source here
        Assert.Null(reader.GetInstanceFromSpec(pipe, "SELECT * FROM PIPE", true));
        // An unknown DSN gives false rather than an exception.
        Assert.False(reader.ValidateDSN("DSN=NoSuchSource"));
    }
}
