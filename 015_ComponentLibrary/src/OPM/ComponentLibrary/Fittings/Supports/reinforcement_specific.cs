/*
 * Draws a reinforcement marker: the first element of a cone sized from Fastener's diameter, plus a
 * point string at the origin. Both are flagged as construction with clash graphics. After
 * symbology, every element is given color 3. Any exception leaves the partial list to be returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
  public class Reinforcement : Fastener
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Reinforcement"/> class.
    /// </summary>
    public Reinforcement()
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
        // Example: diameter 4 gives 0.5, and the cone's start point moves to x = -0.25, half that
        // value back along -X; no ND conversion factor is applied here.
        double boltDiameter = diameter / 8;
        DPoint3d centerPt = DPoint3d.FromXYZ(-boltDiameter / 2, 0, 0);
        DrawCone cone = new DrawCone(centerPt, diameter, diameter, boltDiameter, 0, BMdCursorDirection.Normal);
        List<ElementHolder> _el = cone.Create3DElements();
        // Only the first element the cone helper returns is kept.
        if (_el != null && _el.Count > 0)
          elements.Add(_el[0]);
        ElementHolder dotCenter = _app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));

        if (dotCenter != null)
          elements.Add(dotCenter);

        foreach (ElementHolder element in elements)
        {
          element.Construction = true;
          element.SetGraphicsType(BMdGraphicsType.Clash, false);
        }
        // Symbology is applied first; the loop after it then sets color 3 on every element,
        // replacing any color from symbology.
        BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
        //Give it a color
        foreach (ElementHolder _element in elements)
          _element.Color = 3;
      }
      catch (Exception e)
      {
      }
      // Any exception above is discarded, and the list built up to that point is returned.
      return elements;
    }
  }
}
