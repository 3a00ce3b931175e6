/*
 * Checks that equipment and support components build the expected geometry, ports and written-back
 * property values. Most tests place an instance through PlaceScript, which returns the added
 * elements and the placed BMECObject. They then check the component's type, its Ports and the
 * elements' Points. Other tests construct a geometry class directly and pass its one element to
 * Place to read its points. Tests needing gas ports call GasPortClass first. The schema, instance
 * manager and active model are shared, so a class or element added by one test stays for the later
 * ones.
 */
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Supports;
using Xunit;

// Equipment and pipe supports placed as "host bmec place CLASS" places them (014's BMECObject.Create), with the helpers of PipingTests.cs.
public partial class ComponentLibraryTests
{
    [Fact]
    public void PlacingAReservedAreaDrawsOneBoxOnTheSideItsNegativeSizesName()
    {
        // E_WIDTH is negative and E_HEIGHT positive, so the box should fall on the negative side
        // of its width only.
        var added = PlaceScript(Piping("RESERVED_AREA", "Equipment.ReservedArea", 0,
            ("LENGTH", 100), ("WIDTH", 40), ("HEIGHT", 20), ("E_WIDTH", -1), ("E_HEIGHT", 1)), out var placed);
        Assert.IsType<ReservedArea>(placed.Component);
        // Assert.Single also fails if the reserved area draws more than one element.
        var box = Assert.Single(added);
        Assert.All(box.Points, p => Assert.True(p[1] <= 1e-9)); // the box lies on the -Y side only
    }

    [Fact]
    public void APipeAnchorTooWideForItsPipeTakesThePipeNominalSize()
    {
        // The pipe's outside diameter (10) and nominal diameter (8) differ, so the assertion below
        // shows which one the anchor takes.
        var pipe = Piping("PIPE_H20", "Fittings.Round.Pipe", 0, ("OUTSIDE_DIAMETER", 10), ("NOMINAL_DIAMETER", 8));
        // BOX_DISTANCE 30 is far wider than the pipe, which is what makes the anchor fall back to
        // the pipe's size.
        var anchor = Piping("DIRECTIONAL_PIPE_ANCHOR", "Supports.DirectionalPipeAnchor", 0,
            ("BOX_DISTANCE", 30), ("BOX_HEIGHT", 5), ("BOX_THICKNESS", 1), ("BOX_WIDTH", 4));
        // The element count is read before Create so the last assertion can show that Create added
        // geometry to the active model.
        var before = HostStandIn.Session.ActiveModel.Elements.Count;
        // RelatedInstance ties the anchor to the pipe it sits on; that link is where the pipe's
        // sizes come from.
        var placed = new BMECObject(anchor) { RelatedInstance = pipe };
        // Create returns 0 when placement succeeds.
        Assert.Equal(0, placed.Create());
        Assert.IsType<DirectionalPipeAnchor>(placed.Component);
        // The anchor writes the pipe's nominal 8 back into its own instance, not the outside
        // diameter 10.
        Assert.Equal(8, anchor["BOX_DISTANCE"].DoubleValue);
        Assert.True(HostStandIn.Session.ActiveModel.Elements.Count > before);
    }

    [Fact]
    public void ARoundToPrismOfAnySideCountJoinsTheRoundToItsPolygon()
    {
        // Each side count builds its own body; both should give the same 24-node polygon layout.
        foreach (var sides in new[] { 5, 30 })   // not a divisor of 24, more than 24
        {
            var body = Place(Assert.Single(new Bentley.Building.Mechanical.ComponentLibrary.Equipment.RoundToPrism(20, sides, 5, 30, Bentley.Geometry.DPoint3d.Zero, Bentley.Geometry.DVector3d.UnitX).Create3DElements()));
            // The first 24 points are treated as the round and the next 24 as its polygon,
            // whatever the side count.
            var polygon = body.Points.Skip(24).ToList();
            Assert.Equal(24, polygon.Count);
            // Checks that the polygon's first node lies at |X| 30, the same value as the
            // constructor's fourth argument.
            Assert.Equal(30, System.Math.Abs(polygon[0][0]), 9);
            Assert.All(polygon, p => Assert.Equal(polygon[0][0], p[0], 9));   // every node on the polygon, its height from the round
        }
    }

    [Fact]
    public void APrismOfUnequalSidesIsDrawnWithThoseSides()
    {
        foreach (var sides in new[] { new[] { 30.0, 40, 30, 40 }, new[] { 30.0, 30, 50 } })   // a rectangle; a blunt triangle (its circle's centre outside it)
            foreach (var prism in new System.Func<System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>>[] {
                () => new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Prism(sides, 10).Create3DElements(),
                () => new Bentley.Building.Mechanical.ComponentLibrary.Supports.Prism(sides, 10).Create3DElements() })
            {
                // The first element's points are its end outline.
                var end = Place(prism()[0]).Points;
                // These are the distances between consecutive outline points, rounded to 6 places
                // so floating-point noise can't break the comparison. The rectangle gives 30, 40,
                // 30, 40. The outline must repeat its first point to yield as many lengths as
                // sides.
                var drawn = end.Zip(end.Skip(1), (a, b) => System.Math.Round(System.Math.Sqrt(a.Zip(b, (u, v) => (u - v) * (u - v)).Sum()), 6));
                // Sorting both sequences makes the check ignore where the outline starts and which
                // way it runs.
                Assert.Equal(sides.OrderBy(l => l), drawn.OrderBy(l => l));
            }
    }

    [Fact]
    public void AnAirCooledChillerPlacesItsFlueOutletOnItsOwnPort()
    {
        GasPortClass("ROUND_GAS_PORT");
        // Every connection goes on the LEFT side except the flue, which goes on TOP, so the flue
        // is the only port placed alone.
        var sides = new[] { "FLUE_OUTLET", "CHILLED_WATER_IN", "CHILLED_WATER_OUT", "DRAIN", "ELECTRIC_SUPPLY", "CONTROL" }
            .Select(n => (n + "_CONNECTION_SIDE", n == "FLUE_OUTLET" ? "TOP" : "LEFT")).ToArray();
        var added = PlaceScript(Hvac("HVAC_AIRCOOLED_CHILLER", "Equipment.HvacAircooledChiller", new[] { ("WIDTH", 100.0), ("HEIGHT", 80.0),
            ("LENGTH", 200.0), ("FLUE_OUTLET_DIAMETER", 10.0), ("NUMBER_OF_FANS", 2.0), ("FAN_DIAMETER", 30.0), ("FAN_CYLINDER_HEIGHT", 10.0) }, sides), out var placed);
        // Single fails if the flue port is missing or appears twice.
        var flue = Assert.IsType<HvacAircooledChiller>(placed.Component).Ports.Single(p => p.Name == "FLUE_OUTLET_PORT");
        Assert.Equal(5, flue.ID);   // after the chiller's four ports
        Assert.NotEmpty(added);
    }

    [Fact]
    public void ASurfaceCondenserWithOutletsOnBothSidesPutsItsOutletPortOnTheFirstSide()
    {
        // PORT_SIDE BOTH with one pair of refrigerant ports asks for outlets on both sides; the
        // test checks only the first one.
        var added = PlaceScript(Hvac("SURFACE_CONDENSER", "Equipment.SurfaceCondenser", new[] { ("CONDENSER_DEPTH", 100.0), ("CONDENSER_WIDTH", 200.0), ("CONDENSER_HEIGHT", 150.0),
            ("LOWER_CONDENSER_HEIGHT", 50.0), ("UPPER_CONDENSER_HEIGHT", 100.0), ("FAN_DIAMETER", 40.0), ("FAN_LENGTH", 10.0), ("REFRIG_PORT_DIAMETER", 10.0), ("NUMBER_OF_FANS", 1.0) },
            ("PAIR_OF_REFRIG_PORTS", "ONE"), ("PORT_SIDE", "BOTH")), out var placed);
        var outlet = Assert.IsType<SurfaceCondenser>(placed.Component).Ports.Single(p => p.Name == "OUTLET_PORT_1");
        Assert.Equal(-55, outlet.Location.X, 9);   // 5 out of the left face (half the depth), where the left outlets are drawn
        Assert.NotEmpty(added);
    }

    [Fact]
    public void AnEvaporativeChillerPutsItsFrontConnectionsOnItsFrontFace()
    {
        GasPortClass("ROUND_GAS_PORT");
        // All five connections are put on the FRONT side.
        var sides = new[] { "CHILLED_WATER_IN", "CHILLED_WATER_OUT", "DRAIN", "ELECTRIC_SUPPLY", "CONTROL" }.Select(n => (n + "_CONNECTION_SIDE", "FRONT")).ToArray();
        var added = PlaceScript(Hvac("HVAC_EVAPORATIVE_CHILLER", "Equipment.HvacEvaporativeChiller", new[] { ("WIDTH", 100.0), ("HEIGHT", 80.0), ("LENGTH", 200.0),
            ("CHILLED_WATER_IN_DIAMETER", 10.0), ("CHILLED_WATER_IN_SIDE_OFFSET", 50.0), ("CHILLED_WATER_IN_BOTTOM_OFFSET", 20.0) }, sides), out var placed);
        // The port with ID 1 is the one built from the CHILLED_WATER_IN values.
        var chilledIn = placed.Component.Ports.Single(p => p.ID == 1);
        Assert.Equal(-101.6, chilledIn.Location.Y, 9);   // its connection, 4 in (101.6) long, out of the front face at Y 0
        Assert.NotEmpty(added);
    }

    [Fact]
    public void ACoolingTowerMovesAConnectionOffItsControlBoxOnTheSameSide()
    {
        GasPortClass("ROUND_GAS_PORT");
        // The control box is 20 wide at side offset 30 on the right face, so it spans 30 to 50.
        // The electric supply (diameter 4, radius 2) is asked for at 40, inside it. Moving it
        // clear gives more than 50 + 2 = 52.
        var tower = new BMECObject(Hvac("HVAC_COOLING_TOWER", "Equipment.HvacCoolingTower", new[] { ("WIDTH", 100.0), ("HEIGHT", 80.0), ("LENGTH", 200.0),
            ("NUMBER_OF_FANS", 1.0), ("FAN_DIAMETER", 30.0), ("FAN_CYLINDER_HEIGHT", 10.0), ("NUMBER_OF_INLETS", 1.0), ("INLET_DIAMETER", 10.0), ("INLET_SIDE_OFFSET", 20.0),
            ("INLET_BOTTOM_OFFSET", 20.0), ("OUTLET_DIAMETER", 10.0), ("OUTLET_SIDE_OFFSET", 50.0), ("OUTLET_BOTTOM_OFFSET", 20.0), ("OVERFLOW_DIAMETER", 10.0),
            ("OVERFLOW_SIDE_OFFSET", 70.0), ("OVERFLOW_BOTTOM_OFFSET", 20.0), ("DRAIN_DIAMETER", 10.0), ("DRAIN_SIDE_OFFSET", 90.0), ("DRAIN_BOTTOM_OFFSET", 20.0),
            ("ELECTRIC_SUPPLY_DIAMETER", 4.0), ("ELECTRIC_SUPPLY_SIDE_OFFSET", 40.0), ("ELECTRIC_SUPPLY_BOTTOM_OFFSET", 70.0), ("CONTROL_WIDTH", 20.0),
            ("CONTROL_HEIGHT", 10.0), ("CONTROL_LENGTH", 5.0), ("CONTROL_TOP_OFFSET", 5.0), ("CONTROL_SIDE_OFFSET", 30.0) },
            ("FAN_CONNECTION_SIDE", "TOP"), ("INLET_CONNECTION_SIDE", "LEFT"), ("OUTLET_CONNECTION_SIDE", "FRONT"), ("ELECTRIC_SUPPLY_CONNECTION_SIDE", "RIGHT"),
            ("CONTROL_CONNECTION_SIDE", "RIGHT")));
        // createComponentInstance builds the component without placing it, so only the Setup below
        // runs.
        Assert.IsType<HvacCoolingTower>(tower.createComponentInstance());
        tower.Component.Setup();                                                   // a first setup, as the host runs it on its own
        Assert.True(tower.GetDoubleValue("ELECTRIC_SUPPLY_SIDE_OFFSET") > 52);      // past the box (30 to 50 along the right face) by its radius
        // The port follows the moved offset, not the 40 first given.
        Assert.True(tower.Component.Ports.Single(p => p.Name == "ELECTRIC_SUPPLY_PORT").Location.Y > 52);
    }
}

public partial class ComponentLibraryTests
{
    [Fact]
    public void AHorizontalTrayElbowWithoutARunLengthTakesItsMainLengthForTheRun()
    {
        // TRAY_PORT is added only if no earlier test has added it to the shared schema.
        var schema = (Bentley.ECObjects.Schema.ECSchema)BMECInstanceManager.Instance.Schema;
        if (null == schema.GetClass("TRAY_PORT")) // the catalog's tray port: a fluid port with a width and height
        {
            var trayPort = new Bentley.ECObjects.Schema.ECClass("TRAY_PORT", schema.GetClass("FLUID_PORT"), false);
            // Both extra properties are doubles, as the elbow's port reads them.
            foreach (var name in new[] { "OUTSIDE_WIDTH", "NOMINAL_HEIGHT" }) trayPort.Add(new Bentley.ECObjects.Schema.ECProperty(name, Bentley.ECObjects.ECObjects.DoubleType));
            schema.AddClass(trayPort);
        }
        // No run length is given, so FACE_TO_CENTER_MAIN 50 has to serve for the run as well.
        var added = PlaceScript(Piping("HORIZONTAL_ELBOW_TRAY", "Tray.HorizontalElbowTray", 0, ("FACE_TO_CENTER_MAIN", 50), ("ANGLE", 90)), out var placed);
        var elbow = Assert.IsType<Bentley.Building.Mechanical.ComponentLibrary.Tray.HorizontalElbowTray>(placed.Component);
        var run = elbow.Ports[1].Location; // a 90 degree bend: the run leaves 50 (the main length) to the side
        // With a 90 degree angle, the run port is 50 along X and 50 along Y from the origin.
        Assert.Equal(50, run.X, 9);
        Assert.Equal(50, run.Y, 9);
        Assert.NotEmpty(added);
    }

    [Fact]
    public void AHorizontalChannelBendTurnsToTheDirectionItIsGiven()
    {
        // The arguments are 10, 4, 2, a 90 degree angle, a +Z vector, the origin, a +Y start
        // direction and a +Z up vector; the last point shows the turn.
        var bend = Place(Assert.Single(new ChannelBendHorizontal(10, 4, 2, Bentley.Geometry.Angle.FromDegrees(90), Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1),
            Bentley.Geometry.DPoint3d.Zero, Bentley.Geometry.DVector3d.FromXYZ(0, 1, 0), Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1)).Create3DElements()));
        // Adding 0.0 turns a rounded -0 into 0 before the arrays are compared.
        Assert.Equal(new[] { -10.0, 10, 0 }, bend.Points.Last().Select(v => System.Math.Round(v, 9) + 0.0));   // leaves along +Y, turns to -X
    }

    [Fact]
    public void InsideAndOutsideChannelBendsLeaveAlongTheDirectionTheyAreGiven()
    {
        var alongY = Bentley.Geometry.DVector3d.FromXYZ(0, 1, 0);
        var up = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);
        // The inside bend gets -Y as its fifth argument and the outside bend +Y. Both start along
        // +Y with +Z up, and their last points show which way each turns.
        var inside = Place(Assert.Single(new ChannelBendInside(10, 4, 2, Bentley.Geometry.Angle.FromDegrees(90), Bentley.Geometry.DVector3d.FromXYZ(0, -1, 0), Bentley.Geometry.DPoint3d.Zero, alongY, up).Create3DElements()));
        Assert.Equal(new[] { 0.0, 10, 10 }, inside.Points.Last().Select(v => System.Math.Round(v, 9) + 0.0));    // along +Y, then up
        var outside = Place(Assert.Single(new ChannelBendOutside(10, 4, 2, Bentley.Geometry.Angle.FromDegrees(90), alongY, Bentley.Geometry.DPoint3d.Zero, alongY, up).Create3DElements()));
        Assert.Equal(new[] { 0.0, 10, -10 }, outside.Points.Last().Select(v => System.Math.Round(v, 9) + 0.0));  // along +Y, then down
    }

    [Fact]
    public void AnAxialNozzleStandsItsLengthBelowItsPortAtTheGivenAngle()
    {
        // The nozzle gets LENGTH 20, PARAM_A 90, PARAM_R 10 and PARAM_E 50; the points below are
        // traced from these values.
        var nozzle = Piping("NOZZLE_H20", "Nozzles.Nozzle", 0, ("LENGTH", 20), ("PARAM_A", 90), ("PARAM_R", 10), ("PARAM_E", 50));
        var points = new System.Collections.Generic.Dictionary<string, Bentley.Geometry.DPoint3d>();
        // The constructor fills the dictionary as a side effect; the other arguments are left at
        // their defaults.
        new CalculateAxialPoints(points, nozzle, default, default, default);
        Assert.Equal(50, points["portLocation"].Z);
        // 50 at the port minus LENGTH 20 gives the 30 checked for the far end, whose X matches
        // PARAM_R 10.
        Assert.Equal(30, points["nonPortLocation"].Z);
        Assert.Equal(10, points["nonPortLocation"].X, 9);
        Assert.Equal(1, points["portDirection"].Z);
    }

    [Fact]
    public void ACentrifugalUtilityFanPutsItsOutletPortAtTheEndOfItsOutlet()
    {
        // Ports[1] is the outlet checked below: 40 (FAN_BOX_WIDTH) + 80 / 4 (FAN_BOX_LENGTH) = 60,
        // on the -Y side.
        PlaceScript(Piping("CENTRIFUGAL_UTILITY_FAN", "Equipment.CentrifugalUtilityFan", 0, ("FAN_BOX_WIDTH", 40), ("FAN_BOX_LENGTH", 80), ("FAN_ANGLE", 0), ("RADIUS_D", 50), ("MAIN_DIAMETER", 30),
            ("MOTOR_HOUSING_WIDTH", 20), ("MOTOR_HOUSING_DEPTH", 20), ("MOTOR_HOUSING_LENGTH", 20), ("STAND_LENGTH", 30)), out var placed);
        Assert.Equal(-60, placed.Component.Ports[1].Location.Y, 9);   // the box's width and the outlet, a quarter of its length, out
    }
}
