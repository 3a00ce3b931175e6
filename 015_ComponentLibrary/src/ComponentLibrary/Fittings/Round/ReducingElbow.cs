/*
 * Builds a reducing elbow from stored center-to-end lengths and an angle, always drawing a mitered
 * body plus optional insulation. Setup fills in defaults, stores the total length, initializes the
 * ports and adds a placement point. Create3DElements then draws from _mainLength and _runLength
 * and adds the center point, end preps and symbology.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// Defines a reducing elbow.
    /// </summary>
    public class ReducingElbow : TwoPortPipingComponent
    {
        /// <summary>
        /// Angle
        /// </summary>
        protected double angle = 0;
        /// <summary>
        /// Radius
        /// </summary>
        protected double radius = 0;
        /// <summary>
        /// Mitre Cuts
        /// </summary>
        protected int mitercuts = 10;

        /// <summary>
        /// default constructor
        /// </summary>
        public ReducingElbow() : base() { }

        /// <summary>
        /// Draws the 3D geometry for elbow
        /// </summary>
        /// <returns>List of elements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication _BMApp = new BMApplication();

            Setup();

            List<ElementHolder> listElements = null;

            // mitercuts is never read from the instance, so the body always uses the field's
            // initial 10 cuts. The leg lengths are _mainLength and _runLength, not a radius.
            DrawMiteredElbow miteredElbow = new DrawMiteredElbow(this.mainPort, this.runPort, this._mainLength, this._runLength, this.angle, this.mitercuts);
            // Create Pipe
            listElements = miteredElbow.Create3DElements();

            if (listElements != null)
            {
                foreach (ElementHolder holder in listElements)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Geometric, false);
                }

                elements.AddRange(listElements);
            }

            // Create Insulation
            if (insulationThickness > 0.001)
            {
                // Insulation is added only for a thickness above 0.001 and is tagged
                // PBGInsulation.
                listElements = miteredElbow.CreateInsulation(insulationThickness);

                if (listElements != null)
                {
                    foreach (ElementHolder holder in listElements)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.PBGInsulation, false);
                    }

                    elements.AddRange(listElements);
                }
            }

            // Add Center Point.
            AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0, 0));

            AdjustGeometryForFemaleEndPreps(mainPort);

            // Create EndPreps
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySize, _bmECObject);

            return elements;
        }

        /// <summary>
        /// Setup method.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            double pointOne_x_value = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            double pointTwo_z_value = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            // An ANGLE of 0 is treated as unset and replaced by 90.
            if (angle == 0)
                angle = 90;

            // A zero run length copies the outlet length. For example, an outlet of 100 with no
            // run value gives two legs of 100 and a stored LENGTH of 200.
            if (pointTwo_z_value == 0)
                pointTwo_z_value = pointOne_x_value;

            if (!_bmECObject.Instance.IsReadOnly)
            {
                _bmECObject.SetDoubleValue("LENGTH", (pointOne_x_value + pointTwo_z_value));
            }

            portInitializationSetup(pointOne_x_value, pointTwo_z_value, angle);

            // The placement point is pulled back from the outlet distance by the main port's
            // engagement length; for example, 100 − 15 = 85 for an engagement of 15.
            PlacementPoint point2 = new PlacementPoint(DPoint3d.FromXYZ(pointOne_x_value - BMEndPrepHelper.GetEngagementLength(mainPort), 0, 0));
            point2.IsPort = false;
            _placementPoints.Add(point2);
        }
    }
}
