/*
 * These tests run the plant utilities through the host's key-in runner. The static constructor
 * copies the plant schema under the primary schema name, writes a spec-group settings file and an
 * RSS feed, sets the design file's config variables and loads the DGN plugin, property and host
 * assemblies. Run calls Host.Program's private static Run with Session.Out and Console both
 * redirected and returns what was printed. Most tests write components by key-in and check the
 * printed reports. Some also call DgnUtilities, SchemaUtilities, JointValidation and the
 * converters directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Plant.Utilities;
using HostStandIn;
using Xunit;

// The jobs as the start runs them (Host.Program's key-in loop, which answers dialogs): 003's DGN EC provider, 014's config
// variables and the shipped plant schema (OpenPlant_3D.PlantUtilities.ecschema.xml, handed over by 014 from
// OPM_DIR_SCHEMAS as the application does) are loaded as the start loads them. The tests share one design file; each
// writes components of its own names and places.
public class PlantUtilitiesTests
{
    /// <summary>
    /// The folder's name also serves as the project name, which the settings test finds at the end
    /// of the printed path.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "h40plant" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Ones on the matrix diagonal (M00, M05, M10) and a size 4 butt-weld port. J-3 swaps its "=4"
    /// for "=6" to give a size mismatch.
    /// </summary>
    const string Placed = "TRANSFORMATION_MATRIX.M00=1 TRANSFORMATION_MATRIX.M05=1 TRANSFORMATION_MATRIX.M10=1 PORT.END_PREPARATION=BW PORT.NOMINAL_DIAMETER=4";

    static PlantUtilitiesTests()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "settings"));
        // Copied under the name that OPM_PRIMARY_SCHEMA gives, into the folder OPM_DIR_SCHEMAS
        // points at.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpenPlant_3D.PlantUtilities.ecschema.xml"), Path.Combine(Dir, "OpenPlant_3D.08.11.ecschema.xml"));
        // One bracketed section per line number, then its specs. L-1 allows CS150 and SS300, L-2
        // only SS300.
        File.WriteAllText(Path.Combine(Dir, "settings", "PIPING_NETWORK_SYSTEM.txt"), "[L-1]\nCS150\nSS300\n\n[L-2]\nSS300\n");
        File.WriteAllText(Path.Combine(Dir, "feed.xml"), "<rss><channel><title>Plant news</title><item><title>Spec revised</title><description>New gaskets.</description></item></channel></rss>");
        Session.Reset();
        Session.ActiveFile = DesignFile.Parse($"config _USTN_PROJECTNAME = {Path.GetFileName(Dir)}\nconfig _USTN_PROJECTDATASET = {Dir}/\n" +
            $"config OPM_ATTRIBUTESTOCHECK = NOMINAL_DIAMETER\nconfig OPM_RSS_FEED = {Dir}/feed.xml\nconfig OPM_DIR_SCHEMAS = {Dir}\nconfig OPM_PRIMARY_SCHEMA = OpenPlant_3D.08.11", Path.Combine(Dir, "plant.dgn"));
        Session.LoadAssembly(typeof(Bentley.DGNECPlugin.DgnECPersistence).Assembly);
        Session.LoadAssembly(typeof(Bentley.Properties.PropertyManager).Assembly);
        Session.LoadAssembly(typeof(Host.Program).Assembly);
    }

    /// <summary>Runs the key-in as the start does; what it printed.</summary>
    static string Run(string keyin)
    {
        var text = new StringWriter();
        // Both writers are saved and put back in finally, so a throwing key-in does not leave
        // output redirected for later tests.
        var (output, console) = (Session.Out, Console.Out);
        Session.Out = text;
        Console.SetOut(text);
        // Reflection is needed because Run is private. An exception from the key-in arrives
        // wrapped in TargetInvocationException.
        try { typeof(Host.Program).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keyin }); }
        finally { Session.Out = output; Console.SetOut(console); }
        return text.ToString();
    }

    [Fact]
    public void DgnUtilitiesWritesReadsRelatesAndDeletesThroughTheDgnPlugin()
    {
        Assert.DoesNotContain("failed", Run("host plant list PIPE"));   // a list before the plant schema is in the file
        Assert.Contains("PIPE W-1 (DGNEC::", Run("host plant write PIPE NAME=W-1 PORT=0,0,0 PORT=1,0,0"));
        Assert.Contains("PIPE W-1 (DGNEC::", Run("host plant list PIPING_COMPONENT"));
        var dgn = DgnUtilities.GetInstance();
        // Single needs exactly one W-1 in the shared file, which is why each test writes names of
        // its own.
        var pipe = dgn.GetInstancesFromDgn("PIPE", dgn.GetDGNConnection()).Cast<IECInstance>().Single(i => i["NAME"].StringValue == "W-1");
        var ports = dgn.GetRelatedInstances(pipe, (IECRelationshipClass)SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT_HAS_PORT"),
            SchemaUtilities.PlantSchema.GetClass("PORT"), dgn.GetDGNConnection());
        // The two PORT= arguments give two related ports, numbered 1 and 2.
        Assert.Equal(new[] { 1, 2 }, ports.Cast<IECInstance>().Select(p => p["PORT_SEQUENCE_NUMBER"].IntValue).OrderBy(n => n));
        dgn.DeleteECInstanceFromDgn(pipe, dgn.GetDGNConnection());
        // Deleting through the DGN connection removes W-1 from what the key-in lists.
        Assert.DoesNotContain("W-1", Run("host plant list PIPING_COMPONENT"));
    }

    [Fact]
    public void SchemaUtilitiesAndJointInfoAnswerFromThePlantSchema()
    {
        var valve = SchemaUtilities.PlantSchema.GetClass("VALVE").CreateInstance();
        valve["NAME"].StringValue = "V-7";
        Assert.True(SchemaUtilities.IsPipingComponent(valve));
        Assert.False(SchemaUtilities.IsNozzle(valve));
        Assert.Equal("V-7", SchemaUtilities.GetDisplayNameForECInstance(valve, true));
        // A flanged joint needs a gasket, then a bolt set.
        Assert.Equal(new[] { "GASKET", "BOLT_SET" }, SchemaUtilities.GetFastenerListForJoint("FLANGED").Cast<string>());
        // RF with FF is a flanged joint, while BW with RF makes no joint at all.
        Assert.Equal("FLANGED", JointValidation.GetJointInfo("RF", "FF").Name);
        Assert.Null(JointValidation.GetJointInfo("BW", "RF"));
        Assert.False(JointValidation.IsJointSpecDriven("FF", "RF"));
    }

    [Fact]
    public void JointValidationFindsTheJointAndAsksOnAMismatch()
    {
        Run($"host plant write PIPE NAME=J-1 NOMINAL_DIAMETER=4 {Placed} PORT=0,50,0");
        Run($"host plant write PIPE NAME=J-2 NOMINAL_DIAMETER=4 {Placed} PORT=0,50,0");
        Run($"host plant write PIPE NAME=J-3 NOMINAL_DIAMETER=6 {Placed.Replace("=4", "=6")} PORT=0,50,0");
        Assert.Contains("valid joint", Run("host plant joint J-1 J-2"));
        // J-2 is size 4 and J-3 is size 6. NOMINAL_DIAMETER is the attribute OPM_ATTRIBUTESTOCHECK
        // names, so joining them raises the dialog.
        var refused = Run("host plant joint J-2 J-3");
        // The host's runner answers the dialog with Cancel, and the printed text names the dialog
        // and the answer.
        Assert.Contains("dialog opened: Compatibility Check Failed (AllowPlacementDetailDailog), answered Cancel", refused);
        // The checked attribute is reported with both values, 4 and 6.
        Assert.Contains("NOMINAL_DIAMETER: 4,6.", refused);
        Assert.Contains("no component J-9", Run("host plant joint J-1 J-9"));
        // The dialog builds from a rating table and the two component names. Its width is only
        // checked to fall in a plausible range.
        using (var dialog = new AllowPlacementDetailDailog(new Hashtable { { "Rating", "150|300" } }, "Pipe", "Valve"))
            Assert.InRange(dialog.Width, 100, 2000);
    }

    [Fact]
    public void ConnectivityCheckReportsCloseAndOpenPorts()
    {
        // PORT takes location/direction. C-1 has a port at 100 facing -X and one at 110 facing +X.
        Run($"host plant write PIPE NAME=C-1 NOMINAL_DIAMETER=4 {Placed} PORT=100,0,0/-1,0,0 PORT=110,0,0/1,0,0");
        // C-2's single port also sits at 110, so it is physically close to C-1's port there with
        // no joint between them.
        Run($"host bmec place PIPE NAME=C-2 NOMINAL_DIAMETER=4 {Placed} PORTS=1 PORT.LOCATION_X=110 PORT.DIRECTION_X=-1");   // 014's: port on a component element
        var report = Run("host plant connectivity");
        Assert.Contains("errors found", report);
        // Either component may be named first, with or without the Fluid prefix.
        Assert.Matches(@"PhysicallyCloseNoJointFound: (Fluid )?Port of C-[12] at \(110, 0, 0\) / (Fluid )?Port of C-[12] at \(110, 0, 0\)", report);
        // C-1's port at 100 touches nothing, so it is reported as an open end.
        Assert.Contains("OpenEnd: Port of C-1 at (100, 0, 0)", report);
        // the default check (trays off) looks at piping components and nozzles only
        var line = SchemaUtilities.PlantSchema.GetClass("PIPING_NETWORK_SYSTEM").CreateInstance();
        Assert.Empty(new ConnectivityChecker(new ECInstanceList { line }, new ECInstanceList(), new ECInstanceList(), new ECInstanceList()).ConnectivityReport);
    }

    [Fact]
    public void PaneShowsHidesOrLocksThePlantPropertiesOnceTheEnablerIsCreated()
    {
        var written = Run("host plant write PIPE NAME=F-1 LINENUMBER=L-5 PDX_STATE=NEW");
        // The element id is the hex number after "m0-" in the written instance id, parsed base 16.
        var element = Convert.ToInt64(System.Text.RegularExpressions.Regex.Match(written, @"m0-([0-9A-F]+)::").Groups[1].Value, 16);
        var pane = Run("host plant pane " + element);
        // Carriage returns are stripped so the "\n" check works with either line ending.
        Assert.Contains("PIPE.LINENUMBER = L-5\n", pane.Replace("\r", ""));
        // DESCRIPTION is shown but locked, and PDX_STATE does not appear at all.
        Assert.Contains("PIPE.DESCRIPTION =  (read-only)", pane);
        Assert.DoesNotContain("PDX_STATE", pane);
        Assert.Contains("no element 99999", Run("host plant pane 99999"));
    }

    [Fact]
    public void ExpressionsFillTheirProperties() =>
        Assert.Contains("DESCRIPTION=L-7-P-9", Run("host plant expression EXPRESSION.VALUE PIPE NAME=P-9 LINENUMBER=L-7"));

    [Fact]
    public void ConvertersAndComparersHandleFractionsAndBadInput()
    {
        // 1.5 becomes a whole part plus a fraction, "1+1/2". A unit suffix is kept after the
        // fraction, as in "3/4in".
        Assert.Equal("1+1/2", NominalSizeConverter.ToFraction(1.5));
        Assert.Equal("3/4in", NominalSizeConverter.ToFraction("0.75in"));
        string trailing = "";
        // The parsed value comes back, and the text after the number is written into trailing.
        Assert.Equal(1.5, NominalSizeConverter.ToDouble("1+1/2in", ref trailing));
        Assert.Equal("in", trailing);
        // Text that does not parse, or a number too big for an int, gives 0.
        Assert.Equal(0, Converter.ToDouble("12a"));
        Assert.Equal(0, Converter.ToInt("99999999999"));
        // DoubleComparer compares as numbers (2 < 10). The plant StringComparer compares as text,
        // where "2" sorts after "10".
        Assert.Equal(-1, new DoubleComparer().Compare("2", "10"));
        Assert.Equal(1, new Bentley.Plant.Utilities.StringComparer().Compare("2", "10"));
    }

    [Fact]
    public void ListViewAndToolbarShowTheComponents()
    {
        Run("host plant write VALVE NAME=L-V1 LINENUMBER=L-9 NOMINAL_DIAMETER=3");
        // Columns print as name | line number | size.
        Assert.Contains("L-V1 | L-9 | 3", Run("host plant listview VALVE"));
        Assert.Matches(@"1 components selected\.[\s\S]*selected: \d+", Run("host plant toolbar VALVE highlight select"));
        // A button name the toolbar lacks is reported, not thrown.
        Assert.Contains("no button spin", Run("host plant toolbar VALVE spin"));
        using (var view = new EnhancedECListView2(SchemaUtilities.PlantSchema.GetClass("VALVE")) { ExtraProperty = "DESCRIPTION" })
        {
            view.LoadECInstances(new ArrayList());
            // ExtraProperty adds a column headed by that property's display label, even when no
            // instances are loaded.
            Assert.Contains(view.Columns.Cast<ColumnHeader>(), c => c.Text == SchemaUtilities.PlantSchema.GetClass("VALVE")["DESCRIPTION"].DisplayLabel);
        }
    }

    [Fact]
    public void HookHearsTheChangesOfItsConnection()
    {
        Run("host plant hook");
        // After the hook is set, a write on its connection prints the added class, instance id and
        // GUID.
        Assert.Matches(@"Added PIPE DGNEC::\S+ - \[4f2a\]", Run("host plant write PIPE NAME=H-1 GUID=4f2a"));
    }

    [Fact]
    public void SettingsSpecGroupsAndFeedComeFromTheProjectFolders()
    {
        // The second printed line is the project dataset folder, ending in the project name and a
        // slash.
        Assert.EndsWith(Path.GetFileName(Dir) + "/", Run("host plant settings").Split('\n')[1].Trim());
        Assert.Contains("CS150, SS300", Run("host plant specgroup PIPING_NETWORK_SYSTEM L-1"));
        var feed = Run("host plant rss");
        Assert.Contains("Spec revised", feed);
        Assert.Contains("window opened: OpenPlant Modeler RSS Feed", feed);
    }
}
