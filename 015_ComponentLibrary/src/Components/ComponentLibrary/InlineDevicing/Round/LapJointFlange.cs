/*
 * Builds a lap joint flange directly on PipingComponent. Setup reads the length, flange thickness,
 * flange outside diameter and pipe outside diameter, falling back to the nominal diameter, and it
 * also sets the insulation thickness. Create3DElements draws the body with DrawLapJointFlange and
 * adds insulation when it is thick enough. It then adds two point-string elements at mid-length
 * that point in -X and +X, and applies solid symbology. This class draws no center line, and its
 * Setup neither calls the base setup nor lays out ports.
 */
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using System.Collections.Generic;
namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Class to implement Lap Joint flanges.
    /// </summary>
    public class LapJointFlange : PipingComponent
        {
        /// <summary>
        /// Constructor Method.
        /// </summary>
        public LapJointFlange()
            : base()
            {
            }

        /// <summary>
        /// Overriden base class method to create 3D elements.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // A fresh list on each call, so elements from earlier calls are not carried over.
            elements = new List<ElementHolder>();
            try
                {
                // Setup fills all four dimensions and the insulation thickness checked below.
                Setup();

                DrawLapJointFlange drawGeom = new DrawLapJointFlange(componentLength, FlangeThickness, flangeOD, outerDiameter);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);
                // The 0.001 threshold works with Setup's clamping of missing or negative
                // insulation values to 0.
                if (insulationThickness > 0.001)
                    {
                    elements.AddRange(drawGeom.CreateInsulation(insulationThickness));
                    }

                // Create a pointstring element to specify stretch points.
                var bmApp = new BMApplication();
                // Both markers share the origin componentLength/2 on X and differ only in their
                // first direction: this one points along -X and the next along +X, with +Z as the
                // second vector for both. For a length of 40, both sit at (20,0,0).
                ElementHolder psElemStr1 = bmApp.CreatePointStringElement(
                    DPoint3d.FromXYZ(componentLength / 2,
                        0, 0),
                        DVector3d.FromXYZ(-1, 0, 0),
                        DVector3d.FromXYZ(0, 0, 1));
                elements.Add(psElemStr1);
                // Create a pointstring element to specify stretch points.
                ElementHolder psElemStr2 = bmApp.CreatePointStringElement(
                    DPoint3d.FromXYZ(componentLength / 2,
                        0, 0),
                        DVector3d.FromXYZ(1, 0, 0),
                        DVector3d.FromXYZ(0, 0, 1));
                elements.Add(psElemStr2);
                // Symbology is applied after both markers are added, so they are part of the list
                // passed in.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);

                }
            catch (Exception e)
                {
                // On failure, the method returns whatever elements were added before the
                // exception.
                string ss = e.Message;
                }
            return elements;
            }
        /// <summary>
        /// All four values come from Setup. outerDiameter is replaced by the nominal diameter when
        /// it reads below 0.001.
        /// </summary>
        protected double componentLength;
        protected double FlangeThickness;
        protected double flangeOD;
        protected double outerDiameter;

        public override void Setup()
            {
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            FlangeThickness = _bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_FLANGED_END");
            flangeOD = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER_OF_FLANGED_END");
            outerDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER");
            // The 0.001 cutoff treats zero and near-zero readings as unset.
            if (outerDiameter < 0.001)
                outerDiameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER"); //for the case when OUTSIDE_DIAMETER is not set
            IECPropertyValue prop = _bmECObject.Instance.GetPropertyValue("INSULATION_THICKNESS");
            // The thickness falls back to 0 when the property is missing, is not numeric or is
            // negative. Because of this, Create3DElements draws no insulation from such values.
            if (prop == null || !prop.TryGetDoubleValue(out insulationThickness) || insulationThickness < 0)
                insulationThickness = 0;
            }
        }
    }
