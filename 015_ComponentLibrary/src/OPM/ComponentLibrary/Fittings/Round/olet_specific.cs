/*
 * Concrete olet variants and a lateral olet. Weldolet, Elbolet, Nipolet, Saddle and Sweepolet
 * reuse Inlineolet's port layout, diameters and compLength. Each builds its body with its own
 * drawing helper, adds insulation when the thickness exceeds 0.001, then adds end preps and
 * symbology. All of them except Sweepolet also add a centerline. Latrolet derives from
 * TwoPortPipingComponent instead: its Create3DElements calls Setup itself, and Setup places the
 * second port at a 45-degree diagonal in the XZ plane.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
  public class Weldolet : Inlineolet
  {

    public Weldolet()
      : base()
    {
    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();
      // The first diameter passed is 1.25 times the run diameter; for example, a run diameter of 2
      // gives 2.5.
      DrawWeldOlet dw = new DrawWeldOlet(runDiameter * 1.25, runDiameter, compLength);
      // elements becomes the helper's list, and insulation, end preps and the centerline are
      // appended to it.
      elements = dw.Create3DElements();
      // Thicknesses of 0.001 or less are treated as no insulation.
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));
      CreateEndPreps();

      this.CreateCenterline();
      // Symbology is applied after the centerline is added, so the centerline line is included in
      // this call.
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      return elements;
    }
  }

  public class Elbolet : Inlineolet
  {

    public Elbolet()
      : base()
    {
    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();
      DrawElbolet dw = new DrawElbolet(mainDiameter, runDiameter, compLength);
      elements = dw.Create3DElements();
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));
      // Here symbology is set before the centerline is added, so the centerline line is not part
      // of this call.
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      CreateEndPreps();

      this.CreateCenterline();

      return elements;
    }
  }

  public class Latrolet : TwoPortPipingComponent
  {
    protected double compLength;

    public Latrolet()
      : base()
    {
    }
    public override List<ElementHolder> Create3DElements()
    {
      // Setup runs on every call, so port positions and compLength are recomputed from the current
      // LENGTH each time.
      this.Setup();
      elements = new List<ElementHolder>();
      DrawLatrolet dw = new DrawLatrolet(mainPort.Diameter, runPort.Diameter, compLength);
      elements = dw.Create3DElements();
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));

      // The geometry is adjusted for a female end prep on port 1 before the end preps are created.
      AdjustGeometryForFemaleEndPreps(BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort);

      CreateEndPreps();
      this.CreateCenterline();
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      return elements;
    }

    /// <summary>
    /// Draws a line from port 1's location to port 2's and marks it as centerline graphics; both
    /// ports must exist.
    /// </summary>
    public virtual void CreateCenterline()
    {
      FluidPort port1 = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
      FluidPort port2 = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;
      List<ElementHolder> centerline = new List<ElementHolder>();
      double engLength2 = BMEndPrepHelper.GetEngagementLength(port1);

      DPoint3d pt2 = port2.Location;
      DPoint3d center = DPoint3d.FromXYZ(pt2.X, port2.Location.Y, port2.Location.Z);
      DPoint3d pt1 = port1.Location;
      center = DPoint3d.FromXYZ(pt1.X, port1.Location.Y, port1.Location.Z);

      centerline.Add(_app.CreateLineElement(center, pt2));

      foreach (ElementHolder line in centerline)
      {
        if (line != null)
          line.SetGraphicsType(BMdGraphicsType.Centerline, false);
      }
      elements.AddRange(centerline);
    }

    public override void Setup()
    {
      base.Setup();
      // Unlike Inlineolet, compLength is the full LENGTH value, with no engagement lengths
      // subtracted.
      compLength = _bmECObject.GetDoubleValue("LENGTH");
      // sinA is about 0.7071, so (sinA, 0, sinA) is a unit vector at 45 degrees between +X and +Z.
      double sinA = Math.Sin(Angle.DegreesToRadians(45));
      // The radius comes from the first entry in _ports by index, not by port ID.
      double radius = (_ports[0] as FluidPort).NominalDiameter * 0.5;
      //Start point for the second port
      DPoint3d endPt = DPoint3d.FromXYZ(-radius * sinA, 0, -radius * sinA);
      DPoint3d endPos = DPoint3d.FromXYZ(endPt.x, endPt.y, endPt.z);
      Bentley.Geometry.DVector3d vec = DVector3d.FromXYZ(sinA, 0, sinA);
      vec.ScaleInPlace(compLength + radius);
      // Example: compLength 10 and radius 2 give vec of about (8.485, 0, 8.485) and endPos of
      // about (7.071, 0, 7.071), which is compLength along the diagonal from the origin.
      endPos.AddInPlace(ref vec);

      FluidPort port1 = _ports[0] as FluidPort;
      FluidPort port2 = _ports[1] as FluidPort;

      port1.Location = DPoint3d.FromXYZ(0, 0, 0);
      // Port 1 faces back down the diagonal, with an orientation perpendicular to it in the XZ
      // plane.
      port1.Direction = DVector3d.FromXYZ(-sinA, 0, -sinA);
      port1.Orientation = DVector3d.FromXYZ(-sinA, 0, sinA);

      port2.Location = DPoint3d.FromXYZ(endPos.x, endPos.y, endPos.z);
      port2.Direction = DVector3d.FromXYZ(sinA, 0, sinA);
      port2.Orientation = DVector3d.FromXYZ(-sinA, 0, sinA);
      // LENGTH_EFFECTIVE is written as 0 on every Setup.
      _bmECObject.SetDoubleValue("LENGTH_EFFECTIVE", 0);
    }
  }
  public class Nipolet : Inlineolet
  {

    public Nipolet()
      : base()
    {
    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();
      // Nipolet uses the weldolet drawing with the main diameter as is, unlike Weldolet's 1.25
      // times the run diameter.
      DrawWeldOlet dw = new DrawWeldOlet(mainDiameter, runDiameter, compLength);
      elements = dw.Create3DElements();
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));

      // The geometry is adjusted for a female end prep on port 1 before the end preps are created.
      AdjustGeometryForFemaleEndPreps(BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort);

      CreateEndPreps();

      this.CreateCenterline();
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      return elements;
    }
  }

  public class Saddle : Inlineolet
  {

    public Saddle()
      : base()
    {
    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();

      // The plate width, plate length and wall thickness are read from the instance and passed to
      // DrawSaddle along with the diameters and compLength.
      double weight = _bmECObject.GetDoubleValue("PLATE_WIDTH");
      double length = _bmECObject.GetDoubleValue("PLATE_LENGTH");
      double thickness = _bmECObject.GetDoubleValue("WALL_THICKNESS");
      DrawSaddle dw = new DrawSaddle(mainDiameter, runDiameter, compLength, weight, length, thickness);
      elements = dw.Create3DElements();
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);

      CreateEndPreps();

      this.CreateCenterline();

      return elements;
    }
  }

  public class Sweepolet : Inlineolet
  {

    public Sweepolet()
      : base()
    {
    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();
      double wt = _bmECObject.GetDoubleValue("WALL_THICKNESS");
      // Wall thickness is read for the drawing helper; this variant never calls CreateCenterline,
      // so its output has no centerline line.
      DrawSweepolet dw = new DrawSweepolet(mainDiameter, runDiameter, compLength, wt);
      elements = dw.Create3DElements();
      if (insulationThickness > .001)
        elements.AddRange(dw.CreateInsulation(insulationThickness));
      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      CreateEndPreps();

      return elements;
    }
  }

}
