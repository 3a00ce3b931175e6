/*
 * Tests that piping components placed through BMECObject.Create draw the expected geometry and
 * write back corrected values. Piping defines an EC class on first use, tagging it with a
 * CREATION_ATTRIBUTE whose assembly, namespace and class name point at a script class. It then
 * creates an instance with the given double properties and related FLUID_PORT instances.
 * PlaceScript counts the active model's elements before calling Create, so the list it returns
 * holds only what placement appended, and the tests check those records' points and string
 * properties. Classes added to the shared schema stay there, so a later call with the same EC
 * class name reuses the first definition.
 */
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using HostStandIn;
using Xunit;

// Pipe fittings, inline devices, valves and valve operators placed as "host bmec place CLASS" places them (014's
// BMECObject.Create): an EC class whose CREATION_ATTRIBUTE names the script, in the schema ComponentLibraryTests loads.
public partial class ComponentLibraryTests
{
    /// <summary>
    /// Relationship class shared by every Piping call; its instances link each generated FLUID_PORT
    /// to its component.
    /// </summary>
    static readonly ECRelationshipClass HasPort = new ECRelationshipClass("PIPING_COMPONENT_HAS_PORT");

    // The instance as the catalog hands it: its ports' instances (PORT_SEQUENCE_NUMBER 1..n) related to it.
    static IECInstance Piping(string ecClass, string scriptClass, int ports, params (string name, double value)[] values)
    {
        // the host has loaded the EC expression evaluator that symbology goes through
        Bentley.MicroStation.AddIn.LoadLibraryAddIn("bentley.expressionevaluator", "EVALUATOR", "");
        // The class is looked up first, so a name already defined is not defined again, and a
        // second call's script class and property list are then ignored.
        var schema = BMECInstanceManager.Instance.Schema;
        var ecClassDef = schema.GetClass(ecClass) as ECClass;
        if (null == ecClassDef)
        {
            // A fresh attribute class with three string properties is built each time a piping
            // class is defined.
            var creation = new ECClass("CREATION_ATTRIBUTE");
            foreach (var p in new[] { "ASSEMBLY_NAME", "NAMESPACE", "CLASS_NAME" }) creation.Add(new ECProperty(p, Bentley.ECObjects.ECObjects.StringType));
            var attribute = creation.CreateInstance();
            attribute["ASSEMBLY_NAME"].StringValue = "Bentley.Building.Mechanical.ComponentLibrary";
            // For "InlineDevices.Round.ExpanderFlange" the namespace gets "InlineDevices.Round"
            // appended after a dot, and the line below takes "ExpanderFlange" as the class name.
            attribute["NAMESPACE"].StringValue = "Bentley.Building.Mechanical.ComponentLibrary." + scriptClass.Substring(0, scriptClass.LastIndexOf('.'));
            attribute["CLASS_NAME"].StringValue = scriptClass.Substring(scriptClass.LastIndexOf('.') + 1);
            // The new class derives from the schema's PLANT_BASE_OBJECT class.
            ecClassDef = new ECClass(ecClass, schema.GetClass("PLANT_BASE_OBJECT"), false);
            ecClassDef.CustomAttributes.Add(attribute);
            // Only the names in values become properties, all typed double; their values are set
            // on the instance further down.
            foreach (var (name, _) in values) ecClassDef.Add(new ECProperty(name, Bentley.ECObjects.ECObjects.DoubleType));
            ((ECSchema)schema).AddClass(ecClassDef);
        }
        var instance = BMECInstanceManager.Instance.CreateECInstance(ecClass);
        foreach (var (name, value) in values) instance[name].DoubleValue = value;
        // Ports are numbered from 1, so ports = 3 gives sequence numbers 1, 2 and 3, and ports = 0
        // creates none.
        for (int i = 1; i <= ports; i++)
        {
            var port = BMECInstanceManager.Instance.CreateECInstance("FLUID_PORT");
            port["PORT_SEQUENCE_NUMBER"].IntValue = i;
            // Every port gets nominal and outside diameter 10. This is the width the gate valve's
            // inlet cone starts at, and the insulated flange widens it to 14.
            port["NOMINAL_DIAMETER"].DoubleValue = port["OUTSIDE_DIAMETER"].DoubleValue = 10;
            // The link is what lets a test reach the ports again: the flanged test reads them back
            // through the component's GetRelationshipInstances.
            var relationship = (IECRelationshipInstance)HasPort.CreateInstance();
            relationship.Source = instance;
            relationship.Target = port;
        }
        return instance;
    }

    static System.Collections.Generic.List<ElementRecord> PlaceScript(IECInstance instance, out BMECObject placed)
    {
        // Elements present before placement; Skip(before) then yields only what Create appended to
        // the model.
        var before = Session.ActiveModel.Elements.Count;
        placed = new BMECObject(instance);
        // The tests expect Create to return 0 when placement succeeds.
        Assert.Equal(0, placed.Create());
        return Session.ActiveModel.Elements.Skip(before).ToList();
    }

    [Fact]
    public void PlacingAGateValveDrawsItsBodyBetweenItsTwoPorts()
    {
        // LENGTH 100 with two ports: the second port sits at X 100, the far end of the body.
        var added = PlaceScript(Piping("GATE_VALVE", "Valve.GateValve", 2, ("LENGTH", 100)), out var placed);
        var valve = Assert.IsType<Bentley.Building.Mechanical.ComponentLibrary.Valve.GateValve>(placed.Component);
        Assert.Equal(100, valve.Ports[1].Location.X, 6);
        Assert.Equal(100, added.SelectMany(e => e.Points).Max(p => p[0]), 6);   // the body runs from port to port
        // The exact comparison with 0 picks the cone that starts at the first port, which lies at
        // the origin.
        var inlet = added.First(e => e.Type == "Surface" && e.Points[0][0] == 0);       // its cones are widest at the ports
        Assert.Equal(new[] { "10", "0" }, new[] { inlet.Properties["end1Width"], inlet.Properties["end2Width"] });
    }

    [Fact]
    public void AFlangedPortTakesItsFlangeSizesThroughTheEndPrepMapOfTheSchema()
    {
        var valve = Piping("FLANGED_GATE_VALVE", "Valve.GateValve", 2, ("LENGTH", 100), ("INSULATION_THICKNESS", 0));
        // Every port is made flanged, 20 across and 3 thick, before placement reads them.
        foreach (var port in valve.GetRelationshipInstances().Select(r => r.Target))
        {
            port["END_PREPARATION"].StringValue = "FLANGED";
            port["OUTSIDE_DIAMETER_OF_FLANGED_END"].DoubleValue = 20;
            port["PIPE_FLANGE_THICKNESS"].DoubleValue = 3;
        }
        // Flanges are the added elements whose two end widths both equal the flange diameter 20.
        var flanges = PlaceScript(valve, out _).Where(e => e.Properties.TryGetValue("end1Width", out var w) && w == "20" && e.Properties["end2Width"] == "20").ToList();
        Assert.Equal(2, flanges.Count);                                   // one at each port, 20 wide, 3 long
        // The first flange runs from X 0 to 3, starting at the first port and as long as
        // PIPE_FLANGE_THICKNESS.
        Assert.Equal(new[] { 0.0, 3 }, flanges[0].Points.Select(p => p[0]));
    }

    [Fact]
    public void AnExpanderFlangeIsInsulatedByItsThicknessAroundItsBody()
    {
        var added = PlaceScript(Piping("EXPANDER_FLANGE", "InlineDevices.Round.ExpanderFlange", 2, ("LENGTH", 20), ("INSULATION_THICKNESS", 2)), out _);
        // The one insulation element is found by its graphicsType property, which holds the
        // Insulation enum value written as a number string.
        var insulation = added.Single(e => e.Properties.TryGetValue("graphicsType", out var t) && t == ((int)Bentley.Building.Mechanical.Components.BMdGraphicsType.Insulation).ToString());
        Assert.Equal(new[] { "14", "14" }, new[] { insulation.Properties["end1Width"], insulation.Properties["end2Width"] });   // the body's 10, twice the thickness wider
    }

    [Fact]
    public void PlacingAHandwheelOnAValveDrawsItsOperator()
    {
        // A valve operator takes no ports. DIAMETER 50 gives the 25 radius checked below, and
        // LENGTH 80 gives the height of the stem.
        var added = PlaceScript(Piping("HANDWHEEL", "ValveOperator.Handwheel", 0, ("DIAMETER", 50), ("LENGTH", 80), ("ANGLE", 0)), out var placed);
        Assert.IsType<Bentley.Building.Mechanical.ComponentLibrary.ValveOperator.Handwheel>(placed.Component);
        Assert.NotEmpty(added);
        var points = added.SelectMany(e => e.Points).ToList();
        Assert.Equal(25, points.Max(p => p[0]), 6);              // the wheel's radius
        Assert.True(points.Max(p => p[2]) >= 80);                // up the stem, at LENGTH
    }

    [Fact]
    public void PipeBendAngleOutOfRangeIsClampedWithAWarning()
    {
        // ANGLE 400 is outside the range a bend accepts, so placement has to clamp it.
        var bend = Piping("PIPE_BEND", "Fittings.Round.PipeBend", 2, ("LENGTH_TO_BEND", 50), ("LENGTH_AFTER_BEND", 50), ("BEND_POINT_RADIUS", 3), ("ANGLE", 400));
        PlaceScript(bend, out _);
        // The angle is read from the instance after Create, so this checks the value written back
        // into it.
        Assert.InRange(bend["ANGLE"].DoubleValue, 1, 350);
        // The warning is recognised only by a degree sign in one of the session's messages.
        Assert.Contains(Session.Messages, m => m.Contains("°"));
    }

    [Fact]
    public void AFlexibleHoseHandedAPathIsDrawnAlongItWithItsPortsAtItsEnds()
    {
        // LENGTH starts at 0 and is to be replaced by the length of the path.
        var hose = Piping("FLEXIBLE_HOSE", "Fittings.Round.FlexibleHose", 2, ("LENGTH", 0));
        var placed = new BMECObject(hose);
        placed.Component.Setup();   // as the route tool hands it the path drawn, once set up
        // The polyline's legs are 50 along X and 40 along Y, so its length is the 90 checked
        // below. The application object is disposed once the path element is made and handed over
        // through IFlexible.
        using (var app = new Bentley.Building.Mechanical.Components.BMApplication())
            ((Bentley.Building.Mechanical.Components.IFlexible)placed.Component).PathElement = app.CreateLineStringElement(new[] {
                Bentley.Geometry.DPoint3d.FromXYZ(10, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(60, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(60, 40, 0) });
        var before = Session.ActiveModel.Elements.Count;
        Assert.Equal(0, placed.Create());
        Assert.Equal(90, hose["LENGTH"].DoubleValue, 9);   // the path's length written back
        var sweep = Session.ActiveModel.Elements.Skip(before).Single(e => e.Type == "Sweep");   // drawn along the path where it was drawn
        // The sweep's three points, flattened, must equal the path's vertices. Adding 0.0 after
        // rounding turns any negative zero into positive zero.
        Assert.Equal(new[] { 10.0, 0, 0, 60, 0, 0, 60, 40, 0 }, sweep.Points.SelectMany(p => p).Select(v => System.Math.Round(v, 9) + 0.0));
        // The second port lands on the path's last vertex, 60,40,0.
        Assert.Equal(new[] { 60.0, 40, 0 }, new[] { placed.Ports[1].Location.X, placed.Ports[1].Location.Y, placed.Ports[1].Location.Z }.Select(v => System.Math.Round(v, 9) + 0.0));
    }

    [Fact]
    public void AnInsulatedElbowWithTwoBranchesKeepsTheSizesOfItsPorts()
    {
        // Three ports: the main end sized by NOMINAL_DIAMETER 10 and both branch ends by
        // NOMINAL_DIAMETER_BRANCH_END 8.
        var added = PlaceScript(Piping("PIPE_ELBOW_DOUBLE_BRANCH", "Fittings.Round.PipeElbowDoubleBranch", 3, ("NOMINAL_DIAMETER", 10), ("NOMINAL_DIAMETER_BRANCH_END", 8),
            ("DESIGN_LENGTH_CENTER_TO_OUTLET_END", 30), ("DESIGN_LENGTH_CENTER_TO_RUN_END", 30), ("DESIGN_LENGTH_CENTER_TO_BRANCH_END", 30), ("INSULATION_THICKNESS", 2)), out var placed);
        // Every port instance was created with diameter 10, so the two 8s come from the
        // component's branch property, not from the port instances.
        Assert.Equal(new[] { 10.0, 8, 8 }, placed.Component.Ports.Select(p => ((Bentley.Building.Mechanical.Components.FluidPort)p).Diameter));
        // The jacket is the branch width plus twice the thickness: 8 + 2 × 2 = 12.
        Assert.Equal(new[] { "8", "8", "12", "12" }, added.Where(e => e.Type == "Bend").Select(e => e.Properties["endWidth"]));   // the branches, then their jacket 2 thick
    }

    [Fact]
    public void AnSBendOfStyleTwoRunsItsMiddlePipeToItsRunEnd()
    {
        // The main port keeps its default location and the run port sits at 100,20,0; both are 10
        // across.
        var main = new Bentley.Building.Mechanical.Components.FluidPort { Diameter = 10 };
        var run = new Bentley.Building.Mechanical.Components.FluidPort { Diameter = 10, Location = Bentley.Geometry.DPoint3d.FromXYZ(100, 20, 0) };
        var pipes = new Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.DrawPipesBends(main, run, 45, 20, 100, 2).Create3DElements().Select(Place).ToList();
        var middle = pipes[1].Points;   // the angle recomputed from the length and offset, not the 45 given
        // The middle pipe's first two points differ by 100 in X and 20 in Y, the whole offset
        // between the two ports.
        Assert.Equal(new[] { 100.0, 20 }, new[] { middle[1][0] - middle[0][0], middle[1][1] - middle[0][1] }.Select(v => System.Math.Round(v, 9)));
    }

    [Fact]
    public void AStraightPipeFillsItsFrontAndTopSymbolsAcrossItsDiameter()
    {
        // The component comes from a BMECObject that is never created, so nothing is placed in the
        // model here.
        var pipe = (Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round.StraightPipe)new BMECObject(
            Piping("STRAIGHT_PIPE", "Fittings.Round.StraightPipe", 2, ("OUTSIDE_DIAMETER", 10), ("LENGTH", 100))).Component;
        // the front one lies on the pipe's front face (Y -5) across Z, the top one on its top (Z 5) across Y; in wireframe their ends too
        foreach (var (view, face, at, across) in new[] { (Bentley.Building.Mechanical.Components.BMdDrawingSymbol.Front, 1, -5.0, 2), (Bentley.Building.Mechanical.Components.BMdDrawingSymbol.Top, 2, 5.0, 1) })
        {
            var symbol = pipe.CreateDrawingSymbol(new Bentley.Building.Mechanical.Components.DrawingSymbolArgs { SymbolType = view });
            var outline = Place(symbol.DrawingElements[0].Elements[0]).Points;
            Assert.All(outline, p => Assert.Equal(at, p[face], 9));
            // Distinct collapses the outline's many points to the two edge values before they are
            // compared.
            Assert.Equal(new[] { -5.0, 5 }, outline.Select(p => System.Math.Round(p[across], 9)).Distinct().OrderBy(v => v));
            var wireframe = pipe.CreateDrawingSymbol(new Bentley.Building.Mechanical.Components.DrawingSymbolArgs { SymbolType = view, DrawingMode = Bentley.Building.Mechanical.Components.BMdDrawingMode.Wireframe });
            var end = Place(wireframe.DrawingElements[0].Elements[1]).Points;   // its end drawn across the same way
            // Distinct is not used here: the end line's two points are expected to lie one at each
            // edge.
            Assert.Equal(new[] { -5.0, 5 }, end.Select(p => System.Math.Round(p[across], 9)).OrderBy(v => v));
        }
    }

    [Fact]
    public void AWeldWithoutALengthOrADefaultLengthIsStillDrawn()
    {
        // LENGTH is listed so the class gets the property, and is then nulled on the instance.
        var weld = Piping("WELD", "Fittings.Round.Weld", 0, ("NOMINAL_DIAMETER", 10), ("LENGTH", 0));
        weld["LENGTH"].SetToNull();   // no OPM_DEFAULT_WELD_LENGTH configured
        var added = PlaceScript(weld, out _);
        // The weld still adds a sphere when it has no length.
        Assert.Contains(added, e => e.Type == "Sphere");
    }
}
