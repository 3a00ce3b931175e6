/*
 * Checks that HVAC duct fittings and equipment build the expected ports, written-back sizes and
 * element properties. GasPortClass registers each gas port class once, derived from FLUID_PORT,
 * together with a default instance of the same name. Hvac builds an instance whose class also
 * carries text properties. Most tests place through PlaceScript and read element Points and
 * Properties strings. Others call createComponentInstance or Component.Setup alone to check what
 * one setup pass writes back. One test writes a temporary cell library, and the Lindab-style tee
 * test sets a configuration variable on the shared host session.
 */
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.ECObjects.Schema;
using Xunit;

// HVAC duct fittings placed as "host bmec place CLASS" places them (014's BMECObject.Create), with the helpers of
// PipingTests.cs; their gas ports take the default port instance that OpenPlant's instance file gives.
public partial class ComponentLibraryTests
{
    /// <summary>
    /// Registers a gas port class once in the shared schema, with three double properties on top of
    /// FLUID_PORT. It also adds a same-named BMECInstance marked Default, which the fittings' ports
    /// take.
    /// </summary>
    static void GasPortClass(string name)
    {
        var schema = (ECSchema)BMECInstanceManager.Instance.Schema;
        // The schema outlives each test, so a second call for the same name returns before adding
        // the class again.
        if (null != schema.GetClass(name)) return;
        var port = new ECClass(name, schema.GetClass("FLUID_PORT"), false);
        foreach (var p in new[] { "NOMINAL_WIDTH", "NOMINAL_HEIGHT", "END_PREPARATION_SIZE" }) port.Add(new ECProperty(p, Bentley.ECObjects.ECObjects.DoubleType));
        schema.AddClass(port);
        // The instance entry is keyed by the class name and written only when the class was just
        // added.
        BMECInstanceManager.Instance.Instances[name] = new BMECInstance { Name = name, ClassName = name, Default = true };
    }

    [Fact]
    public void PlacingARectangularFlatDamperDrawsItAtItsPortOfThatSize()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // Only MAIN_HEIGHT 10 and MAIN_WIDTH 20 size the damper; its single port should take the
        // width.
        var added = PlaceScript(Piping("RECTANGULAR_FLAT_INLINE_DAMPER", "HvacComponents.RectangularFlatInlineDamper", 0, ("MAIN_HEIGHT", 10), ("MAIN_WIDTH", 20), ("BLADE_ANGLE", 30)), out var placed);
        var damper = Assert.IsType<RectangularFlatInlineDamper>(placed.Component);
        // Assert.Single fails unless the damper has exactly one port, and that port must be
        // rectangular.
        var port = Assert.IsType<Bentley.Building.Mechanical.Components.RectangularGasPort>(Assert.Single(damper.Ports));
        Assert.Equal(20, port.Width);
        Assert.NotEmpty(added);
    }

    [Fact]
    public void PlacingARoundElbowTurnsItsRunPortByTheAngle()
    {
        GasPortClass("ROUND_GAS_PORT");
        // RADIUS 0 leaves the radius to RADIUS_TO_DIAMETER: 1.5 × MAIN_DIAMETER 10 = 15, which is
        // written back.
        var added = PlaceScript(Piping("ROUND_ELBOW", "HvacComponents.RoundElbow", 0, ("MAIN_DIAMETER", 10), ("RUN_DIAMETER", 10), ("ANGLE", 90), ("RADIUS_TO_DIAMETER", 1.5), ("RADIUS", 0)), out var placed);
        var elbow = Assert.IsType<RoundElbow>(placed.Component);
        Assert.Equal(2, elbow.Ports.Count);
        // A dot product of 0 means the two port directions are at right angles, as a 90 degree
        // elbow needs.
        Assert.Equal(0, ((Bentley.Building.Mechanical.Components.GasPort)elbow.Ports[0]).Direction.DotProduct(((Bentley.Building.Mechanical.Components.GasPort)elbow.Ports[1]).Direction), 9);
        Assert.Equal(15, placed.GetDoubleValue("RADIUS"));
        var bend = added.Single(e => e.Type == "Bend");                    // the bend turns in the XZ plane, as its centre line
        // A radius of 15 through a quarter turn ends at (15, 0, 15).
        Assert.Equal(new[] { 15.0, 0, 15 }, bend.Points[2].Select(v => System.Math.Round(v, 9)));
        Assert.Equal(new[] { 15.0, 0, 15 }, added.Single(e => e.Type == "Arc").Points[2].Select(v => System.Math.Round(v, 9)));
    }

    [Fact]
    public void ASegmentedCleaningElbowSetUpOnceTurnsItsMitresByTheAngleItKeeps()
    {
        GasPortClass("ROUND_GAS_PORT");
        // ANGLE 120 is over the limit; RADIUS 0 with RADIUS_TO_DIAMETER 1 gives a radius of 30.
        var elbow = new BMECObject(Hvac("SEGMENTED_CLEANING_ELBOW", "HvacComponents.SegmentedCleaningElbow", new[] { ("MAIN_DIAMETER", 30.0), ("RUN_DIAMETER", 30.0), ("BRANCH_DIAMETER", 26.0),
            ("BRANCH_LENGTH", 40.0), ("ANGLE", 120.0), ("RADIUS_TO_DIAMETER", 1.0), ("RADIUS", 0.0) }, ("CLEANING_SIDE", "SIDE"), ("COMPONENT_TYPE", "")));
        elbow.Component.Setup();                                                   // as the host's script set-up call does, alone
        // One Setup brings the 120 back to 90 and writes it back. The run port and the mitres must
        // use the kept 90, which puts them at (30, 0, 30).
        Assert.Equal(90, elbow.GetDoubleValue("ANGLE"));
        var run = (Bentley.Building.Mechanical.Components.RoundGasPort)elbow.Component.Ports[1];
        var centerLine = ((SegmentedCleaningElbow)elbow.Component).CreateCenterLine();
        Assert.Equal(new[] { 30.0, 0, 30 }, new[] { run.Location.X, run.Location.Y, run.Location.Z }.Select(v => System.Math.Round(v, 9)));
        Assert.Equal(new[] { 30.0, 0, 30 }, Place(centerLine[centerLine.Count - 2]).Points.Last().Select(v => System.Math.Round(v, 9)));   // the last mitre ends at the run port
    }

    [Fact]
    public void ARoundToOvalTakeoffSitsOnARoundDuctOfItsDiameter()
    {
        GasPortClass("ROUND_GAS_PORT");
        GasPortClass("OVAL_GAS_PORT");
        // MAIN_DIAMETER 0 leaves the main port's size to DUCT_DIAMETER 30.
        var added = PlaceScript(Hvac("ROUND_TO_OVAL_TAKEOFF", "HvacComponents.RoundToOvalTakeoff", new[] { ("DUCT_DIAMETER", 30.0), ("RUN_HEIGHT", 10.0), ("RUN_WIDTH", 20.0), ("LENGTH", 5.0), ("ANGLE", 0.0), ("MAIN_DIAMETER", 0.0) },
            ("MANUFACTURER", ""), ("DESCRIPTION", ""), ("DEVICE_TYPE_CODE", "")), out var placed);
        var main = Assert.IsType<Bentley.Building.Mechanical.Components.RoundGasPort>(placed.Component.Ports[0]);
        Assert.Equal(30, main.Diameter);                                                  // the port on the main duct takes its diameter
        var cutter = added.Single(e => e.Properties.ContainsKey("cuttingToolSet"));       // the saddle is cut to the round duct
        // The shape is stored as the enum's integer value in text, so it is compared as a string.
        Assert.Equal(((int)Bentley.Building.Mechanical.Components.BMdEndShape.Round).ToString(), cutter.Properties["end1Shape"]);
        GasPortClass("RECTANGULAR_GAS_PORT");                                             // so does a round-to-rectangular takeoff's
        // The same check at larger sizes: a DUCT_DIAMETER of 300 should become the main port's
        // diameter.
        PlaceScript(Piping("ROUND_TO_RECT_TAKEOFF", "HvacComponents.RoundToRectangularTakeoff", 0, ("DUCT_DIAMETER", 300), ("MAIN_DIAMETER", 0), ("RUN_HEIGHT", 100), ("RUN_WIDTH", 200), ("LENGTH", 100), ("ANGLE", 45), ("RUN_CONNECTION_LENGTH", 0)), out placed);
        Assert.Equal(300, Assert.IsType<Bentley.Building.Mechanical.Components.RoundGasPort>(placed.Component.Ports[0]).Diameter);
    }

    [Fact]
    public void AMiteredElbowWithVanesButNoConnectionLengthsDrawsItsVanes()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // Both connection lengths are 0, and two vanes of size 5 are listed with ';' between them.
        var added = PlaceScript(Hvac("RECTANGULAR_MITERED_ELBOW", "HvacComponents.RectangularMiteredElbow", new[] { ("MAIN_WIDTH", 20.0), ("MAIN_HEIGHT", 20.0), ("RUN_WIDTH", 20.0), ("RUN_HEIGHT", 20.0),
            ("ANGLE", 90.0), ("MAIN_CONNECTION_LENGTH", 0.0), ("RUN_CONNECTION_LENGTH", 0.0), ("ELBOW_NUMBEROF_VANES", 2.0) }, ("ELBOW_VANE_SIZES", "5;5"), ("ELBOW_VANE_TYPES", "SHORT_RADIUS")), out _);
        Assert.Equal(2, added.Count(e => e.Type == "LoftedSurface"));   // an outline of fewer than eight sides, each vane checked against it
    }

    // An HVAC script whose class also has text properties (connection type, cell library, ...), placed as Piping places it.
    static Bentley.ECObjects.Instance.IECInstance Hvac(string ecClass, string script, (string, double)[] values, params (string name, string value)[] texts)
    {
        // The first call makes sure the class exists in the schema before text properties are
        // added to it; its instance is not used.
        Piping(ecClass, script, 0, values);
        var definition = (ECClass)BMECInstanceManager.Instance.Schema.GetClass(ecClass);
        // Only properties the class lacks are added, so later calls with the same class and names
        // add nothing.
        foreach (var (name, _) in texts) if (null == definition[name]) definition.Add(new ECProperty(name, Bentley.ECObjects.ECObjects.StringType));
        // The instance is built again now that the class carries the text properties, so the loop
        // below can set each of them.
        var instance = Piping(ecClass, script, 0, values);
        foreach (var (name, value) in texts) instance[name].StringValue = value;
        return instance;
    }

    [Fact]
    public void PlacingAnAirFilterDrawsItsLibraryCellsOnTheFacesOfItsBox()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // The cell library is written to the temp folder under a fixed name, so each run
        // overwrites it.
        var library = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h15-hvac.cel");
        // The file holds three cells; FILTER_SIDE has no elements, FILTER_TOP one line and
        // FILTER_FRONT one line.
        System.IO.File.WriteAllText(library, "model FILTER_TOP\nelement Line 0,0 10,10\nmodel FILTER_SIDE\nmodel FILTER_FRONT\nelement Line 0,0 4,2\n");
        // MAIN_WIDTH 30 is wider than the body's WIDTH 20. CELL_SYMBOL lists the top, side and
        // front cells with ';' between them and a trailing scale=0.5.
        var added = PlaceScript(Hvac("HVAC_AIR_FILTER", "HvacComponents.HvacAirFilter", new[] { ("LENGTH", 40.0), ("WIDTH", 20.0), ("HEIGHT", 10.0), ("MAIN_WIDTH", 30.0), ("MAIN_HEIGHT", 8.0), ("MAIN_DIAMETER", 0.0) },
            ("CONNECTION_TYPE", "RECTANGULAR"), ("CELL_LIBRARY", library), ("CELL_SYMBOL", "FILTER_TOP;FILTER_SIDE;FILTER_FRONT;scale=0.5"), ("COMPONENT_SHAPE", "")), out var placed);
        Assert.Equal(20, placed.GetDoubleValue("MAIN_WIDTH"));                    // a port no wider than the filter, written back
        // Only elements tagged with the FILTER_TOP cell are kept; there should be one on the top
        // face and one copy on the bottom face.
        var top = added.Where(e => e.Properties.TryGetValue("cell", out var c) && c == "FILTER_TOP").ToList();
        Assert.Equal(new[] { -5.0, 5.0 }, top.Select(e => e.Points[0][2]).OrderBy(z => z));   // on the top face and the copy on the bottom one
        Assert.Equal(20, top[0].Points.Max(p => p[0]) - top[0].Points.Min(p => p[0]), 6);     // half the length, as the scale asks
        var front = added.Where(e => e.Properties.TryGetValue("cell", out var c) && c == "FILTER_FRONT").ToList();
        // The front cells sit at Y -10 and 10, half the WIDTH of 20 to either side.
        Assert.Equal(new[] { -10.0, 10.0 }, front.Select(e => e.Points[0][1]).OrderBy(y => y));
    }

    [Fact]
    public void ACellDrawnEquipmentNarrowsItsRunPortWithItsMainPortToItsBody()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        GasPortClass("ROUND_GAS_PORT");                                           // the electric supply's
        // Each script is placed under its own class name, RUN_OF_ plus the script name, so their
        // definitions don't collide in the shared schema.
        foreach (var script in new[] { "HvacAirFilter", "HvacAxialFan", "HvacCentrifugalFan", "HvacDuctHeater", "HvacDuctCooler", "HvacHumidifier" })
        {
            // MAIN_WIDTH 30 is wider than the body's WIDTH 20, so the main port must be narrowed,
            // and the run port with it.
            var equipment = new BMECObject(Hvac("RUN_OF_" + script.ToUpper(), "HvacComponents." + script, new[] { ("LENGTH", 40.0), ("WIDTH", 20.0), ("HEIGHT", 10.0), ("MAIN_WIDTH", 30.0), ("MAIN_HEIGHT", 8.0), ("MAIN_DIAMETER", 0.0) },
                ("CONNECTION_TYPE", "RECTANGULAR"), ("CELL_SYMBOL", "TOP;SIDE;FRONT"), ("TYPE", "ELECTRIC"), ("CONNECTION_SIDE", "LEFT"), ("COMPONENT_SHAPE", "")));
            equipment.createComponentInstance().Setup();                          // a first setup, as the host runs it on its own
            var run = Assert.IsType<Bentley.Building.Mechanical.Components.RectangularGasPort>(equipment.Component.Ports.Single(p => p.Name == "RUN_PORT"));
            Assert.Equal(20, run.Width);                                          // as wide as the main port, narrowed to the body
        }
    }

    [Fact]
    public void ARoundConnectionOnASquareDuctCoolerOrHumidifierIsNarrowedToTheBody()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        GasPortClass("ROUND_GAS_PORT");
        foreach (var script in new[] { "HvacDuctCooler", "HvacHumidifier" })
        {
            // WIDTH and HEIGHT are both 20, a square body, while the round MAIN_DIAMETER of 30 is
            // larger than either.
            var equipment = new BMECObject(Hvac("SQUARE_" + script.ToUpper(), "HvacComponents." + script, new[] { ("LENGTH", 40.0), ("WIDTH", 20.0), ("HEIGHT", 20.0), ("MAIN_DIAMETER", 30.0) },
                ("CONNECTION_TYPE", "ROUND"), ("CELL_SYMBOL", "TOP;SIDE;FRONT"), ("TYPE", "COIL"), ("CONNECTION_SIDE", "LEFT"), ("COMPONENT_SHAPE", "")));
            equipment.createComponentInstance().Setup();
            // One Setup writes the narrowed 20 back into MAIN_DIAMETER, and the run port takes the
            // same diameter.
            Assert.Equal(20, equipment.GetDoubleValue("MAIN_DIAMETER"));
            Assert.Equal(20, Assert.IsType<Bentley.Building.Mechanical.Components.RoundGasPort>(equipment.Component.Ports.Single(p => p.Name == "RUN_PORT")).Diameter);
        }
    }

    [Fact]
    public void PlacingAStarGrilleDrawsItsFrameOutsideAnOutwardFlangeAndItsStarCover()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // An outward flange frame of 50 on a 400 × 200 port gives 400 + 2 × 50 = 500 by 200 + 2 ×
        // 50 = 300.
        var added = PlaceScript(Hvac("HVAC_RECT_STAR_GRILLE_END", "HvacComponents.HvacRectangularStarGrilleEnd", new[] { ("MAIN_WIDTH", 400.0), ("MAIN_HEIGHT", 200.0), ("LENGTH", 10.0), ("FRAME_WIDTH", 50.0), ("INNER_DIAMETER", 20.0), ("SLOT_THICKNESS", 5.0), ("NUMBER_OF_SLOTS", 6.0), ("CONNECTION_DIAMETER", 0.0), ("CONNECTION_LENGTH", 0.0) },
            ("CONNECTION_TYPE", "FLANGE_OUT"), ("CONNECTION_PROFILE", "RECTANGULAR")), out _);
        // Property values are stored as text, so the frame's end sizes are matched as strings.
        Assert.Contains(added, e => e.Properties.TryGetValue("end2Width", out var w) && w == "500" && e.Properties["end2Depth"] == "300");   // the frame, FRAME_WIDTH outside the port
        var slots = added.Where(e => e.Properties.ContainsKey("hole")).ToList();
        Assert.Equal(6, slots.Count);                                                         // NUMBER_OF_SLOTS cut from the cover
        Assert.All(slots.SelectMany(e => e.Points), p => Assert.Equal(10, p[0]));            // the cover at the grille's face, LENGTH out
    }

    [Fact]
    public void AnInsulatedFlexibleConnectorKeepsItsBodyBesideItsInsulation()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // INSULATION_THICKNESS 2 on a 20-wide body should give a jacket 20 + 2 × 2 = 24 wide.
        var added = PlaceScript(Hvac("HVAC_FLEXIBLE_CONNECTOR", "HvacComponents.HvacFlexibleConnector", new[] { ("LENGTH", 10.0), ("MAIN_WIDTH", 20.0), ("MAIN_HEIGHT", 10.0),
            ("RUN_WIDTH", 20.0), ("RUN_HEIGHT", 10.0), ("INSULATION_THICKNESS", 2.0) }, ("CONNECTION_TYPE", "RECTANGULAR")), out _);
        // Take(2) relies on the body surface being added before the insulation surface.
        Assert.Equal(new[] { "20", "24" }, added.Where(e => e.Type == "Surface").Take(2).Select(e => e.Properties["end1Width"]));   // the body, then the insulation 2 round it (then its end preps)
    }

    [Fact]
    public void AnOvalTeeBranchWhoseFlatMeetsTheRoundOfTheMainSitsFurtherAlongIt()
    {
        GasPortClass("OVAL_GAS_PORT");
        // Places a fresh tee with the given branch width and returns the BRANCH_OFFSET that
        // placement wrote back.
        double Offset(double branchWidth)
        {
            var tee = Hvac("OVAL_TEE", "HvacComponents.OvalTee", new[] { ("MAIN_WIDTH", 400.0), ("MAIN_HEIGHT", 200.0), ("RUN_WIDTH", 400.0), ("RUN_HEIGHT", 200.0), ("BRANCH_WIDTH", branchWidth), ("BRANCH_HEIGHT", 80.0),
                ("LENGTH", 30.0), ("ANGLE", 45.0), ("BRANCH_OFFSET", 0.0), ("BRANCH_LENGTH", 0.0), ("TAPER_LENGTH", 0.0) }, ("BRANCH_AXIS", "MAJOR"), ("BRANCH_TYPE", "STRAIGHT_TAP"), ("MANUFACTURER", ""));
            PlaceScript(tee, out _);
            Assert.True(tee["BRANCH_LENGTH"].DoubleValue > 0 && tee["LENGTH"].DoubleValue > 30);   // raised to their least values, written back
            return tee["BRANCH_OFFSET"].DoubleValue;
        }
        // a branch narrower than high on a main wider than high: its flat (80 - 60) / 2 leaves the main's round (radius 100)
        // lower by 0.5, which the 45° branch carries 0.5 along the main
        Assert.Equal(0.5, Offset(60) - Offset(120), 2);
    }

    [Fact]
    public void ASingleWallLindabOvalRoundTeeWithALateralTapCodesItsBranchDiameterAsIs()
    {
        GasPortClass("OVAL_GAS_PORT");
        GasPortClass("ROUND_GAS_PORT");
        // The variable is set on the shared session and is not reset afterwards.
        HostStandIn.Session.ActiveFile.ConfigVariables["MASTER_UNIT_UORS"] = "304.8";   // a model in feet: the Lindab catalog values apply
        // Places a tee with the given run size and branch type, puts the spec that was active
        // back, and returns the device type code the tee wrote.
        string Code(double runWidth, double runHeight, string branchType = "STRAIGHT_TAP")
        {
            // The main 40 × 30, the run width and height, and the branch 26 appear in that order
            // at the end of each expected code.
            var tee = Hvac("OVAL_ROUND_TEE", "HvacComponents.OvalRoundTee", new[] { ("MAIN_WIDTH", 40.0), ("MAIN_HEIGHT", 30.0), ("RUN_WIDTH", runWidth), ("RUN_HEIGHT", runHeight), ("BRANCH_DIAMETER", 26.0),
                ("LENGTH", 0.0), ("BRANCH_OFFSET", 0.0), ("BRANCH_LENGTH", 0.0), ("TAPER_LENGTH", 0.0), ("ANGLE", 45.0) }, ("BRANCH_AXIS", "MINOR"), ("BRANCH_TYPE", branchType), ("MANUFACTURER", ""),
                ("SPECIFICATION", "lindab-singlewall"), ("COMPONENT_TYPE", "SINGLEWALL"), ("DEVICE_TYPE_CODE", ""), ("DESCRIPTION", ""));
            // The spec active before placing is saved so it can be restored afterwards.
            var activeSpec = BMECApi.Instance.CurrentSpecName;
            PlaceScript(tee, out _);
            BMECApi.Instance.CurrentSpecName = activeSpec;                   // the tee made its spec the active one; the other tests place without
            return tee["DEVICE_TYPE_CODE"].StringValue;
        }
        Assert.Equal("FORTVC45-40-30-36-28-26", Code(36, 28));   // no wall thickness after a single wall's branch diameter, reducing
        Assert.Equal("FOTVC45-40-30-40-30-26", Code(40, 30));    // or not
        Assert.Equal("FORTBSC-40-30-36-28-26", Code(36, 28, "BOOT_TAP"));   // a reducing tee with a boot tap coded as reducing
    }

    [Fact]
    public void AnInsulatedDuctFittingDrawsItsJacketBesideItsBody()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // INSULATION_THICKNESS 1 on a 20-wide body should give a jacket 20 + 2 × 1 = 22 wide.
        var coupling = PlaceScript(Hvac("HVAC_COUPLING", "HvacComponents.HvacCoupling", new[] { ("LENGTH", 10.0), ("MAIN_WIDTH", 20.0), ("MAIN_HEIGHT", 10.0), ("RUN_WIDTH", 20.0), ("RUN_HEIGHT", 10.0),
            ("MAIN_DIAMETER", 0.0), ("RUN_DIAMETER", 0.0), ("INSULATION_THICKNESS", 1.0) }, ("CONNECTION_TYPE", "RECTANGULAR"), ("COMPONENT_SHAPE", ""), ("SPECIFICATION", ""), ("MANUFACTURER", ""), ("DEVICE_TYPE_CODE", ""), ("DESCRIPTION", "")), out _);
        Assert.Equal(new[] { "20", "22" }, coupling.Where(e => e.Type == "Surface").Take(2).Select(e => e.Properties["end1Width"]));   // the body, then the jacket round it
        // a breech whose branches both run on and whose main doesn't: its jacket outline has eleven segments
        var breech = PlaceScript(Piping("RECTANGULAR_BREECH", "HvacComponents.RectangularBreech", 0, ("MAIN_WIDTH", 20), ("MAIN_HEIGHT", 10), ("RUN_WIDTH", 20), ("RUN_HEIGHT", 8), ("BRANCH_WIDTH", 20), ("BRANCH_HEIGHT", 8),
            ("BRANCH1_ANGLE", 45), ("BRANCH2_ANGLE", 45), ("BRANCH1_RADIUS", 10), ("BRANCH2_RADIUS", 10), ("BRANCH1_EXTENSION", 5), ("BRANCH2_EXTENSION", 5), ("MAIN_EXTENSION1", 0), ("MAIN_EXTENSION2", 0), ("INSULATION_THICKNESS", 1)), out _);
        Assert.Equal(2, breech.Count(e => e.Type == "ProjectedSurface"));
    }

    [Fact]
    public void ARoofCurbPitchedInPercentRisesThatPercentOfItsRun()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        // PITCH is text here; with PITCH_TYPE PERCENT, a value of "50" means a rise of 0.5 per
        // unit of run.
        var added = PlaceScript(Hvac("ROOF_CURB", "HvacComponents.RoofCurb", new[] { ("MAIN_WIDTH", 40.0), ("MAIN_HEIGHT", 30.0), ("HEIGHT", 20.0), ("OUTER_WIDTH", 0.0), ("OUTER_DEPTH", 0.0), ("CANT_HEIGHT", 0.0), ("RAISED_HEIGHT", 0.0) },
            ("TYPE", ""), ("PITCH_TYPE", "PERCENT"), ("PITCH", "50"), ("CONNECTION_TYPE", "")), out _);
        var roofSide = added.First(e => e.Type == "ProjectedSurface").Points.Where(p => p[2] < 30).ToList();   // its edge along the roof
        // The roof edge's rise in Z divided by its run in X must equal 50 / 100.
        Assert.Equal(0.5, (roofSide.Max(p => p[2]) - roofSide.Min(p => p[2])) / (roofSide.Max(p => p[0]) - roofSide.Min(p => p[0])), 9);
    }

    [Fact]
    public void AnOvalWyeTurnsItsRunPortUpAndItsBranchDownAndSizesItsRunAsItsMain()
    {
        GasPortClass("OVAL_GAS_PORT");
        // RUN1 (30 × 20) is smaller than the main (40 × 20); the test expects the run to be
        // resized to the main.
        var added = PlaceScript(Piping("OVAL_WYE1", "HvacComponents.OvalWye1", 0, ("ANGLE1", 45), ("ANGLE2", 45), ("CENTERLINE_OFFSET", 0), ("RADIUS", 30), ("MAIN_WIDTH", 40), ("MAIN_HEIGHT", 20),
            ("RUN1_WIDTH", 30), ("RUN1_HEIGHT", 20), ("RUN2_WIDTH", 20), ("RUN2_HEIGHT", 10)), out var placed);
        // Cast throws if any port is not an oval gas port.
        var ports = placed.Component.Ports.Cast<Bentley.Building.Mechanical.Components.OvalGasPort>().ToList();
        Assert.True(ports[1].Direction.Z > 0.5);    // the run bends up, away from the main
        Assert.True(ports[2].Direction.Z < -0.5);   // the branch bends down
        Assert.Equal(40, ports[1].Width);           // the run takes the main's size, written back
        Assert.Equal(40, placed.GetDoubleValue("RUN1_WIDTH"));
        Assert.NotEmpty(added);
    }

    [Fact]
    public void AnInsulatedFlexibleDuctKeepsItsPortsAtItsDiameter()
    {
        GasPortClass("ROUND_GAS_PORT");
        // LENGTH 0 leaves the duct's length to the path it is given; the insulation is 2 thick.
        var duct = Piping("HVAC_FLEXIBLE_DUCT", "HvacComponents.HvacFlexibleDuct", 0, ("MAIN_DIAMETER", 20), ("RIDGE_DISTANCE", 5), ("LENGTH", 0), ("INSULATION_THICKNESS", 2));
        var placed = new BMECObject(duct);
        placed.Component.Setup();   // as the route tool hands it the path drawn, once set up
        // The application object is disposed once the line string is made. The path runs 60 along
        // X and then 40 along Y.
        using (var app = new Bentley.Building.Mechanical.Components.BMApplication())
            ((Bentley.Building.Mechanical.Components.IFlexible)placed.Component).PathElement = app.CreateLineStringElement(new[] {
                Bentley.Geometry.DPoint3d.FromXYZ(0, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(60, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(60, 40, 0) });
        // Create returns 0 when the duct is placed along that path.
        Assert.Equal(0, placed.Create());
        Assert.Equal(new[] { 20.0, 20 }, placed.Component.Ports.Select(p => ((Bentley.Building.Mechanical.Components.RoundGasPort)p).Diameter));   // not the jacket's 24
    }

    [Fact]
    public void ASlotCoverTallerThanWideFitsItsSlotsInItsWidth()
    {
        // The arguments are 12, 42, 10, 40, 30, 1, the origin and the +X direction.
        var slots = new DrawRectCoverRectSlots(12, 42, 10, 40, 30, 1, Bentley.Geometry.DPoint3d.Zero, Bentley.Geometry.DVector3d.UnitX).Create3DElements();
        Assert.Equal(4, slots.Count);   // half the width 10 holds four strips 1 thick, not the 19 of half the height
    }

    [Fact]
    public void ANestedFittingWhoseBranchNeedsMoreThanARightAngleStillPlaces()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        foreach (var (runHeight, insulation) in new[] { (20.0, 2.0), (40.0, 0.0) })   // insulation thicker than the branch radii; a run taller than the main and both radii
        {
            var nested = Hvac("RECTANGULAR_NESTED", "HvacComponents.RectangularNested", new[] { ("LENGTH", 100.0), ("MAIN_WIDTH", 20.0), ("MAIN_HEIGHT", 20.0), ("RUN_WIDTH", 20.0), ("RUN_HEIGHT", runHeight),
                ("BRANCH1_WIDTH", 20.0), ("BRANCH1_HEIGHT", 10.0), ("BRANCH1_ANGLE", 45.0), ("BRANCH1_RADIUS", 1.0), ("BRANCH2_WIDTH", 20.0), ("BRANCH2_HEIGHT", 10.0), ("BRANCH2_ANGLE", 45.0), ("BRANCH2_RADIUS", 1.0),
                ("INSULATION_THICKNESS", insulation) }, ("END_TYPE", ""));
            Assert.NotEmpty(PlaceScript(nested, out _));   // no endless re-drawing for an angle the 90° limit takes back
            // Placing must leave both branch angles at the 45 given, not changed by the 90° limit.
            Assert.Equal(new[] { 45.0, 45 }, new[] { nested["BRANCH1_ANGLE"].DoubleValue, nested["BRANCH2_ANGLE"].DoubleValue });
        }
    }

    [Fact]
    public void ARectangularNestedTeeKeepsItsThroatLengthsAndInsulatesOnlyTheRunsItHas()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        (string, double)[] Tee(double width2, double angle, double insulation) => new[] { ("HEIGHT", 10.0), ("MAIN_WIDTH1", 10.0), ("MAIN_WIDTH2", width2), ("MAIN_WIDTH3", 10.0),
            ("RUN1_ANGLE", angle), ("RUN1_RADIUS", 0.0), ("RUN1_CONNECTION_LENGTH", 30.0), ("RUN1_THROAT_LENGTH1", 10.0), ("RUN1_THROAT_LENGTH2", 20.0), ("RUN2_CONNECTION_LENGTH", 30.0),
            ("RUN3_ANGLE", angle), ("RUN3_RADIUS", 0.0), ("RUN3_CONNECTION_LENGTH", 30.0), ("RUN3_THROAT_LENGTH1", 10.0), ("RUN3_THROAT_LENGTH2", 20.0), ("INSULATION_THICKNESS", insulation) };
        // A middle width of 10, 90° turns and no insulation.
        var throat = PlaceScript(Piping("RECTANGULAR_NESTED_TEE", "HvacComponents.RectangularNestedTee", 0, Tee(10, 90, 0)), out _);
        Assert.Equal(35, throat.SelectMany(e => e.Points).Max(p => p[1]), 9);   // run 1 turned up after its 10 throat, 20 long, above the middle run's 5
        // A middle width of 0 with straight runs and insulation 1.
        var straight = PlaceScript(Piping("RECTANGULAR_NESTED_TEE", "HvacComponents.RectangularNestedTee", 0, Tee(0, 0, 1)), out _);
        Assert.Equal(4, straight.Count(e => e.Type == "ProjectedSurface"));       // no middle run: two runs, each with its jacket
        // Each surface spans 30 in X, the connection length of its run, whether it is a run or its
        // jacket.
        Assert.All(straight.Where(e => e.Type == "ProjectedSurface"), e => Assert.Equal(30, e.Points.Max(p => p[0]) - e.Points.Min(p => p[0]), 9));
    }
}
