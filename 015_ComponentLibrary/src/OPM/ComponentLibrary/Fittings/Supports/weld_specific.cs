/*
 * Draws a weld marker and fills in weld properties from configuration variables. Setup zeroes
 * P1/P2 coordinates and sets SHOP_FIELD to "0" when the instance is writable. Create3DElements
 * draws a sphere whose radius is 0.3 or the configured value, or a short thick line when the
 * radius is not positive. It fills an empty TYPE and a null LENGTH from config defaults. When TYPE
 * contains "FIT", it also builds a cylinder and sets SHOP_FIELD to "1". Elements are flagged as
 * construction with clash graphics. Symbology is applied, then color 3 unless custom weld
 * symbology is set to "1".
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{

  /// <summary>
  /// Weld geometric graphics component
  /// </summary>
  public class Weld : Fastener
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="Weld"/> class.
    /// </summary>
    public Weld()
      : base()
    {
    }

    public override void Setup()
    {
      base.Setup();

      // On a read-only instance nothing is written; otherwise each Setup resets these points and
      // SHOP_FIELD.
      if (!(_bmECObject.Instance.IsReadOnly))
      {
        _bmECObject.SetDoubleValue("P1_X", 0);
        _bmECObject.SetDoubleValue("P1_Y", 0);
        _bmECObject.SetDoubleValue("P1_Z", 0);
        _bmECObject.SetDoubleValue("P2_X", 0);
        _bmECObject.SetDoubleValue("P2_Y", 0);
        _bmECObject.SetDoubleValue("P2_Z", 0);
        _bmECObject.SetStringValue("SHOP_FIELD", "0");
      }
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
        double radius = 0.3;
        string defaultWeldSphereRadius = BMECInstanceManager.FindConfigVariableName("OPM_DEFAULT_WELD_SPHERE_RADIUS");
        // A non-empty config value is parsed with invariant culture, so "0.5" gives 0.5; a value
        // that does not parse throws into the catch and an empty list is returned.
        if (defaultWeldSphereRadius != "")
        {
          radius = System.Convert.ToDouble(defaultWeldSphereRadius.Trim(), System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        ElementHolder sphereCenter = null;
        uint lineweight = 0;
        // A radius of zero or less draws a 0.2-long line along X instead of a sphere and sets line
        // weight 10 for the dot.
        if (0 < radius)
            sphereCenter = _app.CreateSphereElement(DPoint3d.FromXYZ(0, 0, 0), radius);
        else
            { sphereCenter = _app.CreateLineElement(DPoint3d.FromXYZ(-0.1, 0, 0), DPoint3d.FromXYZ(0.1, 0, 0)); lineweight = 10; }
        ElementHolder dotCenter = _app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));

        IECPropertyValue pv = _bmECObject.Instance.FindPropertyValue("TYPE", true, false, false);
        // TYPE gets the config default only when it is null or empty; an existing type is kept.
        if (pv != null && (pv.IsNull || string.IsNullOrEmpty(pv.StringValue)))
        {
            string defaultWeldType = BMECInstanceManager.FindConfigVariableName("OPM_DEFAULT_WELD_TYPE");
            if (defaultWeldType != null && !string.IsNullOrEmpty(defaultWeldType))
            {
                pv.StringValue = defaultWeldType;  
            }
        }

        IECPropertyValue pv2 = _bmECObject.Instance.FindPropertyValue("LENGTH", true, false, false);
        // LENGTH gets the config default only when it is null, so a stored length, including 0, is
        // kept.
        if (pv2 != null && pv2.IsNull)
        {
            string defaultLength = BMECInstanceManager.FindConfigVariableName("OPM_DEFAULT_WELD_LENGTH");
            if (!string.IsNullOrEmpty(defaultLength))
            {
                double length = double.Parse(defaultLength, System.Globalization.NumberFormatInfo.InvariantInfo);
                pv2.DoubleValue = length;
            }
        }

        // For any TYPE containing "FIT", the cylinder's elements replace the list, sized at
        // nominal diameter plus 0.9 (ND 4 gives 4.9), 0.5 long and starting at x = -0.25 along +X.
        if (pv != null && !pv.IsNull && pv.StringValue.Contains("FIT"))
        {
             // This local reads NOMINAL_DIAMETER directly and hides the inherited diameter field.
             double diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
             Cylindrical cyl = new Cylindrical(diameter + 0.9, diameter + 0.9, 0.5, 0, DPoint3d.FromXYZ(-0.25, 0, 0), DVector3d.FromXYZ(1, 0, 0));
             elements = cyl.Create3DElements();
             _bmECObject.SetStringValue("SHOP_FIELD", "1");
        }
        // The sphere or line and the dot are appended after any cylinder elements.
        if (sphereCenter != null)
          elements.Add(sphereCenter);
        if (dotCenter != null)
          elements.Add(dotCenter);

        foreach (ElementHolder element in elements)
        {
          element.Construction = true;
          element.SetGraphicsType(BMdGraphicsType.Clash, false);
        }
        BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
        // Set after symbology so it is not overwritten: 0 when a sphere was drawn, 10 for the line
        // fallback.
        if (dotCenter != null)
            dotCenter.LineWeight = (int)lineweight;

        string useCustomWeldSymbology = BMECInstanceManager.FindConfigVariableName("OPM_USE_CUSTOM_WELD_SYMBOLOGY");
        // Color 3 is forced on every element unless the config variable is exactly "1".
        if (useCustomWeldSymbology.CompareTo("1") !=0)
        {
            //Give it a color
            foreach (ElementHolder _element in elements)
                _element.Color = 3;
        }
      }
      catch (Exception e)
      {
      }

      // Any exception above is discarded, and the list built up to that point is returned.
      return elements;
    }
  }
}
