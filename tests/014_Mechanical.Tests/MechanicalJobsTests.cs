/*
 * Drives the mechanical component jobs through the host's command joins: placing pipes, querying
 * the DGN, connecting ports, auto-fitting elbows, copying, recently used values and view
 * promotion. JobsDesignFile writes a spec file CS150 into a unique temp folder and returns the
 * config lines that point the spec reader at it. The static constructor in the other half of this
 * partial class appends those lines to the shared design file. Output captures what one keyin
 * writes, and PlacePipe builds on it to return the element id from the first line of that output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Host.Joins;
using HostStandIn;
using Xunit;

// The jobs OpenPlant's commands and the pane reach, as the host joins them (stubs/Host/Joins/014_Mechanical.cs, 019's).
public partial class MechanicalTests
{
    static string JobsDesignFile()
    {
        // A Guid suffix keeps each run's spec folder apart.
        var specs = Path.Combine(Path.GetTempPath(), "014specs" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(specs);
        // These are the CS150 rows at nominal diameter 4: one pipe of length 6000, bends of radius
        // 3 and 1.5, a gasket of thickness 3 and a long-radius 90 degree elbow.
        File.WriteAllText(Path.Combine(specs, "CS150"), "PIPE NOMINAL_DIAMETER=4 LENGTH=6000\nPIPE_BEND NOMINAL_DIAMETER=4 BEND_POINT_RADIUS=3\nPIPE_BEND NOMINAL_DIAMETER=4 BEND_POINT_RADIUS=1.5\n" +
            "GASKET NOMINAL_DIAMETER=4 THICKNESS=3\nPIPE_ELBOW_90_DEGREE_LONG_RADIUS NOMINAL_DIAMETER=4 DESIGN_LENGTH_CENTER_TO_OUTLET_END=15 PORTS=2\n");
        // The separator ends the specs folder path, and CS150 is the active spec. The named
        // expression picks level Pipe_ followed by the specification, and level Pipe_CS150 is
        // given colour 3.
        return "config OPM_DIR_SPECS = " + specs + Path.DirectorySeparatorChar + "\nconfig OPM_SPECPLUGIN_CURRENTSOURCE = OPM\nconfig OPM_ACTIVE_SPEC = CS150\n" +
            "config OPM_PREF_DESIGN_STATE = Proposed\nnamedexpression OP_SYMBOLOGY_PIPING = \"BY_LEVEL:Pipe_\" & OPITEM.SPECIFICATION\nlevel Pipe_CS150 color=3\n";
    }

    static string Output(Action keyin)
    {
        // Session.Out is swapped for a StringWriter while the keyin runs; the text is read inside
        // try, and finally puts the saved writer back even if the keyin throws.
        var saved = Session.Out;
        Session.Out = new StringWriter();
        try { keyin(); return Session.Out.ToString(); }
        finally { Session.Out = saved; }
    }

    [Fact]
    public unsafe void PlacedGraphicsTakeTheLevelAndColourOfTheirNamedExpression()
    {
        // The expression evaluator add-in is loaded first, so that the named symbology expression
        // can be evaluated.
        Bentley.MicroStation.AddIn.LoadLibraryAddIn("bentley.expressionevaluator", "EVALUATOR", "");
        var pipe = BMECInstanceManager.Instance.CreateECInstance("PIPE");
        pipe["SPECIFICATION"].StringValue = "CS150";
        pipe["LINENUMBER"].StringValue = "L-1";   // its pipeline is looked up in the standard preferences (a stand-in)
        var line = new BMApplication().CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(5, 0, 0));
        // Piping symbology comes from the pipe's instance: the expression gives
        // BY_LEVEL:Pipe_CS150, so the line lands on that level and takes its colour 3.
        BMECApi.SetElementListSymbology(new List<ElementHolder> { line }, 0, -1, SymbologyTypeLookup.GetModelSymbology(BMSymbolBasisType.PipingSymbology), new BMECObject(pipe));
        // The descriptor is added to the model, and the id it returns is looked up to read back
        // the placed element.
        var placed = Session.ActiveModel.Find(Mdl.mdlElmdscr_add(line.GetElementDescr(false)));
        Assert.Equal("Pipe_CS150", placed.Level);
        Assert.Equal(3, placed.Color);
    }

    [Fact]
    public void ThePaneFindsTheBendRadiusConverterByExtendedTypeAndListsTheSpecRadii()
    {
        // The request names the class, the property and the current values; the pane lists both
        // CS150 radii for diameter 4 in ascending order.
        var shown = Output(() => TypeConverterJoin.Show("PIPE_BEND BEND_POINT_RADIUS SPECIFICATION=CS150 NOMINAL_DIAMETER=4 BEND_POINT_RADIUS=3"));
        Assert.Contains("extended type BEND_POINT_RADIUS_LIST: BendRadiusTypeConverter", shown);
        Assert.Contains("values: 1.5, 3", shown);
        // "3R" is read as the radius 3.0.
        Assert.Equal(3.0, new BendRadiusTypeConverter().ConvertFrom("3R"));
    }

    [Fact]
    public void TheServiceListOfThePaneHoldsTheServicesOfTheDgnAskedBeforeAndAfterPlacing()
    {
        // Carriage returns are dropped so the check holds on any line ending; before any placing,
        // the service list is empty.
        Assert.Contains("values: \n", Output(() => TypeConverterJoin.Show("VESSEL SERVICE")).Replace("\r", ""));
        Output(() => MechanicalJoin.Place("SERVICE NAME=Steam"));
        // Once Steam is placed, the list holds an empty entry followed by Steam.
        Assert.Contains("values: , Steam\n", Output(() => TypeConverterJoin.Show("VESSEL SERVICE")).Replace("\r", ""));
    }

    [Fact]
    public void SpecQueriesGiveTheActiveSpecRowsFilledWithThePreferences()
    {
        var pipe = BMECInstanceManager.Instance.Schema.GetClass("PIPE");
        // Diameter 4 matches the single PIPE row of CS150, whose LENGTH comes from the spec and
        // whose SPECIFICATION and DESIGN_STATE are filled from the preferences; diameter 3 matches
        // no row.
        var rows = MechanicalJobsJoin.Api.RunSpecQuery(pipe, 4.0, "", true, null);
        Assert.Equal("6000", Assert.Single(rows)["LENGTH"].StringValue);
        Assert.Equal("CS150", rows[0]["SPECIFICATION"].StringValue);
        Assert.Equal("Proposed", rows[0]["DESIGN_STATE"].StringValue);
        Assert.Empty(MechanicalJobsJoin.Api.RunSpecQuery(pipe, 3.0, "", true, null));
    }

    /// <summary>Places a pipe with one port at the origin facing that way; the id of its element.</summary>
    static string PlacePipe(string endPreparation, string direction) =>
        Output(() => MechanicalJoin.Place("PIPE SPECIFICATION=CS150 NOMINAL_DIAMETER=4 PORTS=1 PORT.NOMINAL_DIAMETER=4 PORT.END_PREPARATION=" + endPreparation + " PORT." + direction))
            .Split('\n')[0].Replace("placed on element ", "").Trim();

    [Fact]
    public void PortsOfMatchingEndsAreJoinedAndTheSpecGivesTheJointsGasket()
    {
        // a and b have flanged ports facing Z and minus X, and c has a butt-weld end facing X.
        string a = PlacePipe("FLANGED", "DIRECTION_Z=1"), b = PlacePipe("FLANGED", "DIRECTION_X=-1"), c = PlacePipe("BUTT_WELD", "DIRECTION_X=1");
        // The port lies on the element one id past a's element, written in hex in the key; for
        // example, a = 10 gives m0-B.
        var port = "DGNEC::m0-" + (long.Parse(a) + 1).ToString("X") + "::1";   // on a component element of a's element: found once
        Assert.Single(Output(() => DgnECPluginJoin.Query("FLUID_PORT")).Split('\n'), l => l.Trim() == port);
        // Before connecting, the fasteners query finds no joint; after connecting, it gives the
        // spec's gasket row of THICKNESS=3.
        Assert.Contains("no joint", Output(() => MechanicalJobsJoin.Fasteners(a + " " + b)));
        var connected = Output(() => MechanicalJobsJoin.Connect(a + " " + b));
        Assert.Contains("connected\nJOINT", connected.Replace("\r", ""));
        Assert.Contains("TYPE=FLANGED_JOINT", connected);
        Assert.Contains("THICKNESS=3", Output(() => MechanicalJobsJoin.Fasteners(a + " " + b)));
        Assert.StartsWith("not connected", Output(() => MechanicalJobsJoin.Connect(b + " " + c)));   // no joint type for FLANGED to BUTT_WELD
    }

    // The pipe's port relationships moved to a pipe not placed yet: the new ones cannot be written after the old were deleted.
    [Fact]
    public void MovingRelationshipsThatCannotBeWrittenTellsTheCaller()
    {
        var api = MechanicalJobsJoin.Api;
        MechanicalJoin.ImportSchema();
        var pipe = BMECInstanceManager.Instance.CreateECInstance("PIPE");
        // The pipe gets one port related through PIPING_COMPONENT_HAS_PORT, with no port values.
        MechanicalJoin.AddPorts(pipe, 1, "PIPING_COMPONENT_HAS_PORT", new string[0][]);
        var from = new BMECObject(pipe);
        // Create returns 0 once the pipe is persisted, so from has relationships to move, while to
        // is never created.
        Assert.Equal(0, from.Create());
        var to = new BMECObject(BMECInstanceManager.Instance.CreateECInstance("PIPE"));
        Assert.Throws<Bentley.EC.Persistence.RelationshipEndpointNotExistException>(() => api.MoveRelationships("PIPING_COMPONENT_HAS_PORT", from, to));
    }

    [Fact]
    public void AutoFittingPlacesTheElbowTheRulesGiveForTheAngle()
    {
        string a = PlacePipe("FLANGED", "DIRECTION_Z=1"), b = PlacePipe("FLANGED", "DIRECTION_X=-1");
        // The Hvac rules give no fitting for this pair, and the Piping rules with LONG give the
        // long-radius elbow, which the DGN query then finds.
        Assert.StartsWith("no fitting", Output(() => MechanicalJobsJoin.AutoFit(a + " " + b + " Hvac")));
        Assert.StartsWith("fitting created", Output(() => MechanicalJobsJoin.AutoFit(a + " " + b + " Piping LONG")));
        Assert.StartsWith("DGNEC::", Output(() => DgnECPluginJoin.Query("PIPE_ELBOW_90_DEGREE_LONG_RADIUS")));   // the elbow, in the DGN
    }

    [Fact]
    public void AnElbowAngleBeyondTheRulesToleranceGivesNoFittingWithoutACornerOption()
    {
        string a = PlacePipe("FLANGED", "DIRECTION_Z=1"), b = PlacePipe("FLANGED", "DIRECTION_X=-1 PORT.DIRECTION_Z=0.2");   // an elbow of 101 degrees: past the 90 degree rule
        Assert.StartsWith("no fitting", Output(() => MechanicalJobsJoin.AutoFit(a + " " + b + " Piping LONG")));
    }

    // host copy of a pipe's element and of the component element holding its port: the agenda manager's pre-modify hook
    // collects the pipe and its port
    [Fact]
    public void CopyingAComponentsElementsShowsWhatTheAgendaHookCollected()
    {
        string a = PlacePipe("FLANGED", "DIRECTION_Z=1");
        // Both a's element and the element one id above it are passed, followed by 0,0,10.
        var shown = Output(() => MechanicalJobsJoin.Copy(a + " " + (long.Parse(a) + 1) + " 0,0,10"));
        // The pipe is keyed by a's id and its port by a + 1, both in hex.
        Assert.Contains("collected: PIPE DGNEC::m0-" + long.Parse(a).ToString("X") + "::1", shown);
        Assert.Contains("collected: FLUID_PORT DGNEC::m0-" + (long.Parse(a) + 1).ToString("X") + "::1", shown);
    }

    [Fact]
    public void RecentlyUsedValuesComeBackOnTheNextInstanceOfTheClass()
    {
        // The values set on one PIPE are reported back, in the order they were given, for the next
        // PIPE.
        var shown = Output(() => MechanicalJobsJoin.Mru("PIPE LINENUMBER=L-7 LENGTH=12"));
        Assert.Contains("recently used values:", shown);
        Assert.Contains("LINENUMBER=L-7, LENGTH=12", shown);
    }

    [Fact]
    public unsafe void TheViewsClipVolumeIsPromotedAndDemoted()
    {
        var view = new Bentley.Ustn.DynamicViewSettings();
        // &view points at the local settings struct, which is why the test is unsafe; promote and
        // demote return 0 and IsPromotedView follows them, while a null view gives -1.
        Assert.Equal(0, BMECApi.Instance.PromoteView(&view));
        Assert.True(BMECApi.Instance.IsPromotedView(&view));
        Assert.Equal(0, BMECApi.Instance.DemoteView(&view));
        Assert.False(BMECApi.Instance.IsPromotedView(&view));
        Assert.Equal(-1, BMECApi.Instance.PromoteView(null));
    }
}
