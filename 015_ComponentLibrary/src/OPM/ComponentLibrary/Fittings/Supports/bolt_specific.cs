/*
 * Draws a bolt marker sized from the nominal diameter read by Fastener.Setup. The marker is a line
 * along +Z of 1.5 times the diameter, an ellipse at its top, and a point string at the origin,
 * with lengths scaled by the ND conversion factor. Each element is marked as construction with
 * clash graphics, and any exception leaves whatever list was built so far.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
  public class Bolt : Fastener
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Bolt"/> class.
    /// </summary>
    public Bolt()
      : base()
    {
    }

    public override void Setup()
    {
      base.Setup();

    }

    /// <summary>
    /// Creates the 3D elements.
    /// </summary>
    /// <returns></returns>
    public override List<ElementHolder> Create3DElements()
    {
      elements = new List<ElementHolder>();
      BMApplication _app = new BMApplication();
      try
      {
        // Create the bolt geometry
        double boltLength = diameter * 1.5 * BMEndPrepHelper.NDConversionFactor();

        // Example: diameter 4 with a factor of 1 gives a bolt length of 6 and 0.5 for both ellipse
        // axis values.
        double boltDiameter = diameter / 8 * BMEndPrepHelper.NDConversionFactor();
        ElementHolder boltHead = _app.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(0, 0, boltLength));
        ElementHolder boltTip = _app.CreateEllipseElement(DPoint3d.FromXYZ(0, 0, boltLength), boltDiameter, boltDiameter, DMatrix3d.Identity);
        ElementHolder dotCenter = _app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));

        // Elements the application could not create are left out instead of added as null.
        if (boltHead != null)
          elements.Add(boltHead);
        if (boltTip != null)
          elements.Add(boltTip);
        if (dotCenter != null)
          elements.Add(dotCenter);

        // Every element collected is flagged as construction and given the clash graphics type.
        foreach (ElementHolder element in elements)
        {
          element.Construction = true;
          element.SetGraphicsType(BMdGraphicsType.Clash, false);
        }
        BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
      }
      catch (Exception e)
      {
      }
      // Any exception above is discarded, and the list built up to that point is returned.
      return elements;
    }
  }
}
