using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using Xunit;

// Nozzles and lugs on equipment, the nozzle location calculators and NonGraphical, with the helpers of PipingTests.cs.
public partial class ComponentLibraryTests
{
    [Fact]
    public void ANozzlePlacedOnItsCalculatedPointsTakesThePortPointAndDirection()
    {
        var nozzle = Piping("NOZZLE_ON_SHELL", "Nozzles.Nozzle", 0, ("LENGTH", 20), ("PARAM_A", 90), ("PARAM_R", 10), ("PARAM_E", 50));
        var points = new Dictionary<string, DPoint3d>();   // what the host's nozzle manager hands the script
        new CalculateAxialPoints(points, nozzle, default, default, default);
        // The script reads its place from the points set as the nozzle's ReferenceObject.
        nozzle.ReferenceObject = points;
        var port = Bentley.Building.Mechanical.Api.BMECInstanceManager.Instance.CreateECInstance("FLUID_PORT");
        port["PORT_SEQUENCE_NUMBER"].IntValue = 1;
        port["NOMINAL_DIAMETER"].DoubleValue = port["OUTSIDE_DIAMETER"].DoubleValue = 10;
        // The port is handed to the nozzle through this relationship, with the nozzle as source
        // and the port as target.
        var hasPort = (Bentley.ECObjects.Instance.IECRelationshipInstance)new Bentley.ECObjects.Schema.ECRelationshipClass("NOZZLE_HAS_PORT").CreateInstance();
        hasPort.Source = nozzle;
        hasPort.Target = port;

        var added = PlaceScript(nozzle, out var placed);   // its body, from the port it is handed, moved onto the points
        Assert.IsType<Bentley.Building.Mechanical.ComponentLibrary.Nozzles.Nozzle>(placed.Component);
        var transform = placed.Transform3d;
        Assert.Equal(10, transform.Translation.X, 9);   // the port point: PARAM_R out at PARAM_A, PARAM_E up
        Assert.Equal(0, transform.Translation.Y, 9);
        Assert.Equal(50, transform.Translation.Z, 9);
        Assert.Equal(-1, transform.ColumnX.Z, 9);   // the nozzle's port (local -X) faces up, away from the shell
        Assert.Equal(50, added[0].Points[0][2], 9);  // its body drawn there: from the port point down the shell
        Assert.Equal(30, added[0].Points[1][2], 9);
    }

    [Fact]
    public void ATapPortRelatedToAPipeDrawsItsGraphicsAtThePortAgainstItsDirection()
    {
        var pipe = Bentley.Building.Mechanical.Api.BMECInstanceManager.Instance.CreateECInstance("PLANT_BASE_OBJECT");
        var tap = Bentley.Building.Mechanical.Api.BMECInstanceManager.Instance.CreateECInstance("TAP_PORT");
        tap["OUTSIDE_DIAMETER"].DoubleValue = 8;
        tap["LOCATION_X"].DoubleValue = 10;
        tap["DIRECTION_Z"].DoubleValue = tap["ORIENTATION_X"].DoubleValue = 1;
        var rel = (Bentley.ECObjects.Instance.IECRelationshipInstance)HasPort.CreateInstance();
        rel.Source = pipe;
        rel.Target = tap;
        var port = Assert.IsType<TapPort>(Assert.Single(new Bentley.Building.Mechanical.Api.BMECObject(pipe).TapPorts));   // as "host place tap" reads it
        var surface = Place(Assert.Single(port.CreateTapGraphics()));
        Assert.Equal(new[] { 10.0, 0, 0 }, surface.Points[0]);
        // The second point lies against DIRECTION_Z, below the port.
        Assert.Equal(new[] { 10.0, 0, -0.125 }, surface.Points[1]);
        Assert.Equal("1", surface.Properties["end1Width"]);
    }

    [Fact]
    public void ARadialNozzleLocationMeasuresItsPortAroundTheDatumAndRefusesAnOffsetPort()
    {
        var datum = new OPMCommon.Equipment.DatumStructure { Origin = DPoint3d.Zero, ZAxisPt = DPoint3d.FromXYZ(0, 0, 1), YAxisPt = DPoint3d.FromXYZ(0, 30, 0) };
        var nozzle = Piping("NOZZLE_RADIAL", "Nozzles.Nozzle", 0, ("PARAM_A", 0), ("PARAM_E", 0), ("PROJECTION", 0));
        // The port is 50 out on X and 20 up, facing back along -X toward the datum axis.
        var port = new FluidPort { Location = DPoint3d.FromXYZ(50, 0, 20), Direction = DVector3d.FromXYZ(-1, 0, 0), Orientation = DVector3d.FromXYZ(0, 0, 1) };
        Assert.True(new RadialNozzleLocation(datum, port, nozzle, 1, false).ComputeNozzleLocationParameters());
        Assert.Equal(90, nozzle["PARAM_A"].DoubleValue, 9);     // on the datum's X side
        Assert.Equal(20, nozzle["PARAM_E"].DoubleValue, 9);     // the port's height on the datum Z
        Assert.Equal(20, nozzle["PROJECTION"].DoubleValue, 9);  // beyond the datum's Y radius (30)

        port.Location = DPoint3d.FromXYZ(50, 5, 20);           // the port's line misses the datum axis
        Assert.False(new RadialNozzleLocation(datum, port, nozzle, 1, false).ComputeNozzleLocationParameters());
    }

    [Fact]
    public void ANonGraphicalComponentGivesOneApplicationElementAndNoEnds()
    {
        var component = new Bentley.Building.Mechanical.Components.NonGraphical.NonGraphical();
        var element = Assert.Single(component.Create3DElements());
        Assert.Equal("Application", Place(element).Type);
        Assert.Empty(component.EndDataCollection);
        Assert.Empty(component.CreateKeyPoints());
    }

    [Fact]
    public void LugsAreSetEvenlyAroundTheRadiusAtThePlaceTheirPointsGive()
    {
        var lugs = Piping("LUGS_ON_SHELL", "Lugs.Lugs", 0, ("LENGTH", 4), ("PARAM_R", 6), ("PARAM_T", 2), ("PARAM_D", 4), ("PARAM_A", 90), ("PARAM_E", 10));
        var lugClass = (ECClass)lugs.ClassDefinition;   // where the script writes its place
        // The class is kept between tests, so the matrix property is added only once.
        if (null == lugClass["TRANSFORMATION_MATRIX"])
        {
            var matrix = new ECClass("TRANSFORMATION_MATRIX_STRUCT", true);
            // Twelve doubles named M00 to M11; the "00" format gives the two digits.
            for (int i = 0; i < 12; i++) matrix.Add(new ECProperty("M" + i.ToString("00"), Bentley.ECObjects.ECObjects.DoubleType));
            lugClass.Add(new ECProperty("TRANSFORMATION_MATRIX", matrix));
        }
        var points = new Dictionary<string, DPoint3d>();   // what the host's nozzle manager hands the script
        new Bentley.Building.Mechanical.ComponentLibrary.Lugs.CalculateLugsPoints(points, lugs, DPoint3d.Zero, DPoint3d.FromXYZ(0, 0, 1), DPoint3d.FromXYZ(0, 40, 0));
        lugs.ReferenceObject = points;
        var added = PlaceScript(lugs, out _);
        Assert.Equal(4, added.Count);   // PARAM_D lugs, a quarter turn apart from PARAM_A, PARAM_E + PARAM_R / 2 up, out by LENGTH
        // A PARAM_A of 90 puts the first lug on +X, and each next one a quarter turn on.
        var expected = new[] { (40.0, 0.0), (0.0, 40.0), (-40.0, 0.0), (0.0, -40.0) };
        for (int i = 0; i < 4; i++)
        {
            // Each lug starts on the radius 40 that the third point gives, at 10 + 6 / 2 = 13 up.
            Assert.Equal(new[] { expected[i].Item1, expected[i].Item2, 13 }, added[i].Points[0].Select(v => System.Math.Round(v, 9)));
            // It ends LENGTH 4 further out along the same line, at radius 44.
            Assert.Equal(new[] { expected[i].Item1 / 40 * 44, expected[i].Item2 / 40 * 44, 13 }, added[i].Points[1].Select(v => System.Math.Round(v, 9)));
        }
    }

    [Fact]
    public void AFreeformNozzleIsInsulatedAllRoundAndItsLocaterDrawnOnce()
    {
        // Defines the class with its PLACEMENT_TYPE text property, so the instances made below
        // have it.
        Hvac("FREEFORM_NOZZLE", "Nozzles.FreeformNozzle", new[] { ("LENGTH", 20.0), ("INSULATION_THICKNESS", 2.0) }, ("PLACEMENT_TYPE", ""));
        var nozzle = PlaceScript(Piping("FREEFORM_NOZZLE", "Nozzles.FreeformNozzle", 1, ("LENGTH", 20), ("INSULATION_THICKNESS", 2)), out _);
        Assert.Contains(nozzle, e => e.Type == "Surface" && e.Properties["end1Width"] == "14" && e.Properties["end2Width"] == "14");   // its jacket: the port's 10, twice the thickness wider
        var locater = Piping("FREEFORM_NOZZLE", "Nozzles.FreeformNozzle", 1, ("LENGTH", 20));
        // The same class placed as a locater, here without insulation.
        locater["PLACEMENT_TYPE"].StringValue = "NOZZLE_LOCATER";
        var added = PlaceScript(locater, out _);
        Assert.Equal(new[] { "Ellipse", "Line" }, added.Where(e => e.Type != "ECInstanceHost").Select(e => e.Type));   // one circle and its direction line
    }
}
