using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using HostStandIn;
using Xunit;

public class ComponentsTests
{
    public ComponentsTests()
    {
        Session.Reset();
        // Defaults lives on the single manager instance, so without this the default stored by one
        // test would carry over into the next.
        BMECInstanceManager.Instance.Defaults.Clear();
    }

    // What the host does with the ElementHolders a component hands it: writes them to the active model.
    static unsafe ElementRecord Place(ElementHolder holder)
    {
        // The id returned by adding the descriptor is what Find uses to fetch the stored record
        // back from the active model.
        long id = Mdl.mdlElmdscr_add(holder.GetElementDescr(false));
        return Session.ActiveModel.Find(id);
    }

    /// <summary>
    /// Compares to six decimal places, so small rounding errors from rotations and arcs do not fail
    /// the checks.
    /// </summary>
    static void AssertPoint(double x, double y, double z, double[] point)
    {
        Assert.Equal(x, point[0], 6);
        Assert.Equal(y, point[1], 6);
        Assert.Equal(z, point[2], 6);
    }

    [Fact]
    public void PortsCreateTheirInstanceThrough014AndKeepValuesInIt()
    {
        // For a FLANGED port, FlangeThickness 5 is what GetEndPrepLength returns.
        var port = new FluidPort { Name = "RUN", ID = 2, Location = DPoint3d.FromXYZ(1, 2, 3), EndPreparation = "FLANGED", FlangeThickness = 5 };
        Assert.Equal("FLUID_PORT", port.Instance.ClassDefinition.Name);
        Assert.Equal(DPoint3d.FromXYZ(1, 2, 3), port.Location);
        Assert.Equal(5, port.GetEndPrepLength());
        Assert.False(port.IsConnected);
        // The copy constructor gives an independent port: renaming the copy to MAIN leaves the
        // original named RUN.
        var copy = new FluidPort(port) { Name = "MAIN" };
        Assert.Equal("RUN", port.Name);
        var ports = new List<Port> { port, copy, new RectangularGasPort { Width = 30, Height = 20 } };
        Assert.Same(copy, PortHelper.GetPortByName(ports, "MAIN"));
        // GetPortBySequence matches on ID, which is 2 for the first port.
        Assert.Same(port, PortHelper.GetPortBySequence(ports, 2));
        Assert.Equal(30, ((NonRoundGasPort)ports[2]).Width);
    }

    [Fact]
    public void GasPortsTakeTheEndPreparationOfTheDefaultInstanceOrThePlainEnd()
    {
        var oval = BMECInstanceManager.Instance.CreateECInstance("OVAL_GAS_PORT");
        oval["END_PREPARATION"].StringValue = "SLIP_JOINT";
        oval["END_PREPARATION_LENGTH"].DoubleValue = 2;
        // Once an instance is registered under its class name, a new OvalGasPort takes SLIP_JOINT
        // and length 2 from it; RoundGasPort has no default, so it falls back to HVAC_PLAIN_END.
        BMECInstanceManager.Instance.Defaults["OVAL_GAS_PORT"] = new DefaultInstance { Instance = oval };
        var ovalPort = new OvalGasPort();
        Assert.Equal("SLIP_JOINT", ovalPort.EndPreparation);
        Assert.Equal(2, ovalPort.EndPreparationLength);
        Assert.Equal("HVAC_PLAIN_END", new RoundGasPort().EndPreparation);
    }

    [Fact]
    public void ElementsAreMadeWithTheirGeometryAndSymbologyAndPlacedInTheModel()
    {
        var app = new BMApplication();
        var line = app.CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(4, 0, 0));
        line.SetElementSymbology("BY_LEVEL:Piping", "");
        line.LineStyle = 4;
        line.SetGraphicsType(BMdGraphicsType.NotCut, false);
        Assert.Equal(0, line.SetName("CL"));
        // The clone stays usable after the original is disposed, and it carries over the level,
        // style, name and graphics type set above.
        var copy = (ElementHolder)line.Clone();
        line.Dispose();
        var placed = Place(copy);
        Assert.Equal("Line", placed.Type);
        Assert.Equal("Piping", placed.Level);
        Assert.Equal(4, placed.Style);
        Assert.Equal("CL", placed.Properties["linkage48814"]);
        Assert.Equal("74", placed.Properties["graphicsType"]);   // the graphics type set is the placed element's
        Assert.Equal(BMdGraphicsType.NotCut, ComponentHelperGraphicsType(copy));

        var gathered = app.CreateGatheredElement();
        gathered.Cursor.Location = DPoint3d.FromXYZ(0, 0, 5);
        // A quarter turn about Z swings the cursor's X direction onto +Y, so the length-10 surface
        // runs from (0, 0, 5) to (0, 10, 5).
        gathered.Cursor.Rotate(BMdCursorDirection.Z, Math.PI / 2);
        var end = new BMechEndData { Shape = BMdEndShape.Round, Width = 2, Depth = 2 };
        gathered.AddSurface(end, end, DPoint3d.Zero, BMdGraphicsType.bmdGraphicsTypeEdge, BMdComponentType.Body, 10);
        // The area is the round end's circumference times the length: a width of 2 gives 2π, times
        // 10.
        Assert.Equal(Math.PI * 2 * 10, gathered.SurfaceArea, 6);
        var body = Place(gathered.Create());
        AssertPoint(0, 0, 5, body.Points[0]);
        AssertPoint(0, 10, 5, body.Points[1]);
        // A second Create returns null.
        Assert.Null(gathered.Create());
    }

    static unsafe BMdGraphicsType ComponentHelperGraphicsType(ElementHolder holder) =>
        ComponentHelper.Instance.GetGraphicsType(holder.GetElementDescr(false));

    [Fact]
    public void ApplicationGeometryRules()
    {
        var app = new BMApplication();
        var intersection = DPoint3d.Zero;
        // PathIntersect returns 0 and writes (0, 0.5, 0) when the lines cross; for the parallel
        // pair below it returns nonzero.
        Assert.Equal(0, app.PathIntersect(ref intersection, app.CreateLineElement(DPoint3d.FromXYZ(0, -1, 0), DPoint3d.FromXYZ(0, 1, 0)),
            app.CreateLineElement(DPoint3d.FromXYZ(-1, 0.5, 0), DPoint3d.FromXYZ(1, 0.5, 0)), 1));
        AssertPoint(0, 0.5, 0, new[] { intersection.X, intersection.Y, intersection.Z });
        Assert.NotEqual(0, app.PathIntersect(ref intersection, app.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0)),
            app.CreateLineElement(DPoint3d.FromXYZ(0, 1, 0), DPoint3d.FromXYZ(1, 1, 0)), 1));
        // Points[1] is the origin, the centre of the circle through the three points; three
        // collinear points give null.
        var arc = Place(app.CreateArcElementByPoints(DPoint3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(0, 1, 0), DPoint3d.FromXYZ(-1, 0, 0)));
        AssertPoint(0, 0, 0, arc.Points[1]);
        Assert.Null(app.CreateArcElementByPoints(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(2, 0, 0)));
        // The line's +X is turned onto the vector's direction and moved to (5, 5, 5), so its end
        // (1, 0, 0) lands at (5, 6, 5); the vector's length of 2 does not scale it.
        var moved = app.TranslateElement(new List<ElementHolder> { app.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0)) },
            DVector3d.FromXYZ(0, 2, 0), DPoint3d.FromXYZ(5, 5, 5));
        AssertPoint(5, 6, 5, Place(moved[0]).Points[1]);
        // With the identity matrix only the move applies, so the end (1, 0, 0) becomes (1, 0, 2).
        var one = app.TranslateElement(app.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0)), DMatrix3d.Identity, DPoint3d.FromXYZ(0, 0, 2));
        AssertPoint(1, 0, 2, Place(one.Single()).Points[1]); // one element: the list holding it moved
        DPoint3d foot = DPoint3d.Zero, crossing = DPoint3d.Zero, tangent = DPoint3d.Zero, from = DPoint3d.FromXYZ(2, 3, 0);
        // Dropping (2, 3, 0) perpendicular onto the X-axis line gives a foot at (2, 0, 0) and a
        // return of 0.
        Assert.Equal(0, app.ProjectPerpendicular(ref foot, ref crossing, ref tangent, app.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(4, 0, 0)), ref from, 1));
        Assert.Equal(DPoint3d.FromXYZ(2, 0, 0), foot);
        Assert.Equal("Metric", app.GetUnitSystem());
        // With MASTER_UNIT_UORS set to 304.8 in the active file, the same call reports Imperial.
        Session.ActiveFile = DesignFile.Parse("config MASTER_UNIT_UORS = 304.8");
        Assert.Equal("Imperial", app.GetUnitSystem());
    }

    [Fact]
    public void CursorRules()
    {
        var cursor = new BMCursor();
        cursor.Translate(DPoint3d.FromXYZ(1, 0, 0));
        // Flipping the primary direction turns X to -X while Up stays +Z.
        cursor.FlipDirection(BMdCursorDirection.bmdCursorDirectionPrimary);
        Assert.Equal(DVector3d.FromXYZ(-1, 0, 0), cursor.GetDirectionVector(BMdCursorDirection.X));
        Assert.Equal(DVector3d.FromXYZ(0, 0, 1), cursor.GetDirectionVector(BMdCursorDirection.Up));
        var placed = new BMCursor { Location = DPoint3d.FromXYZ(0, 0, 3) };
        // The placed cursor's point (0, 0, 3) has no X part, so the flip leaves it unchanged and
        // only the other cursor's location (1, 0, 0) is added.
        placed.TransformByCursor(cursor);
        Assert.Equal(DPoint3d.FromXYZ(1, 0, 3), placed.Location);
        // Here the secondary direction is +Z, so moving 2 along it raises Z from 3 to 5.
        Assert.Equal(DPoint3d.FromXYZ(1, 0, 3 + 2), placed.TranslatePointByDirection(placed.Location, BMdCursorDirection.bmdCursorDirectionSecondary, 2));
    }

    [Fact]
    public void PlacementPointsToggleRoundAndRefuseOutOfRange()
    {
        var toggle = new PlacementToggleHelper();
        foreach (var name in new[] { "A", "B", "C" }) toggle.Add(new PlacementPoint(name) { Name = name });
        toggle.Init();
        toggle.TogglePlacementPoint();
        toggle.TogglePlacementPoint();
        // Three toggles over three points wrap round to the first point, A.
        toggle.TogglePlacementPoint();
        Assert.Equal("A", toggle.GetPlacementPoint().Name);
        // Indexes are zero-based: 3 is out of range for three points and is refused, while 2
        // selects C.
        Assert.False(toggle.ToggleToPlacementPoint(3));
        Assert.True(toggle.ToggleToPlacementPoint(2));
        Assert.Equal("C", toggle.GetPlacementPoint().Name);
        var traversal = new CenterlineTraversal();
        // The null segment is not kept, so only the real segment remains.
        traversal.AddSegment(null);
        traversal.AddSegment(new CenterlineTraversalSegment(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0)));
        Assert.Single(traversal.Segments);
    }
}
