/*
 * Base for point-like fittings. Setup reads NOMINAL_DIAMETER into diameter; if the value is null
 * it stores 0 in both the field and the property. Subclasses build their geometry from that field.
 * The default Create3DElements produces only a point-string symbol at the origin, with symbology
 * applied.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
  /// <summary>
  /// Fastener geometric graphics component
  /// </summary>
  public class Fastener : PipingComponent
  {
    /// <summary>
    /// Set by Setup from NOMINAL_DIAMETER; 0 when the property is missing or null.
    /// </summary>
    protected double diameter;
    /// <summary>
    /// Initializes a new instance of the <see cref="Fastener"/> class.
    /// </summary>
    public Fastener()
      : base()
    {
    }

    public override void Setup()
    {
      base.Setup();

      Bentley.ECObjects.Instance.IECPropertyValue pv = _bmECObject.Instance["NOMINAL_DIAMETER"];
      if (pv != null && !pv.IsNull)
        diameter = pv.DoubleValue;
      else
      {
        diameter = 0;
        // A present but null property is given an explicit 0, so the instance matches the field.
        if (pv != null)
          pv.DoubleValue = 0;
      }
    }

    public override List<ElementHolder> Create3DElements()
    {
      BMApplication _app = new BMApplication();
      // The symbol is a point string at the origin with direction -X and orientation +Z.
      ElementHolder symbol = _app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
      elements = new List<ElementHolder>();
      elements.Add(symbol);

      BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);

      return elements;
    }
  }
}
