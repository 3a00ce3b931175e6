using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Round end grille with a rectangular slot cover. It has one port at the origin and a body
    /// along +X for LENGTH, and the cover is placed at X = LENGTH.
    /// </summary>
    public class HvacRoundRectangularSlotGrilleEnd : HvacComponent
    {
        #region Private Fields
        private double mainDiameter;
        private double length;
        private double frameDiameter;
        private double stripThickness;
        private int numStrips;
        private double side;
        private double innerOffset;

        private RoundGasPort mainPort;
        #endregion

        #region Public Constructors
        public HvacRoundRectangularSlotGrilleEnd()
        {
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            _ports.Add(mainPort);
        }
        #endregion
        #region Private methods
        private void setFittingDefaults()
        {
            this.mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            this.length = GetPropertyAsDouble("LENGTH", true); //axial length of the grille from the port.
            this.frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            this.stripThickness = GetPropertyAsDouble("STRIP_THICKNESS", true);
            this.numStrips = GetPropertyAsInt("NUMBER_OF_STRIPS", true);
            // FACE_DIAMETER always mirrors MAIN_DIAMETER.
            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // The frame is capped at the main diameter and the capped value is stored.
            if (frameDiameter > mainDiameter)
            {
                frameDiameter = mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
            }
            // Only the field is raised here; the STRIP_THICKNESS property keeps its stored value.
            if (stripThickness < HvacUtil.GetGrilleMinValue(1))
            {
                stripThickness = HvacUtil.GetGrilleMinValue(1);
            }
            double sqrt2 = System.Math.Sqrt(2);
            this.innerOffset = 0.05 * mainDiameter;
            // This is the side of a square whose diagonal is 90% of the diameter. For example, D =
            // 200 gives a side of about 127.28.
            this.side = 0.9 * mainDiameter / sqrt2;
            if (side < HvacUtil.GetGrilleMinValue(100 / sqrt2)) {
                side = HvacUtil.GetGrilleMinValue(100 / sqrt2);
            }

            // The largest square that fits in the circle has a diagonal equal to D. If the floor
            // pushed the side past it, the side is clamped and the offset is zero.
            double maxSize = mainDiameter / sqrt2;
            if (side > maxSize)
            {
                side = maxSize;
                innerOffset = 0;
            }
            else
            {
                // Otherwise the offset is half the gap between the diameter and the square's
                // diagonal. For example, D = 200 and a side of 127.28 give a diagonal of 180 and
                // an offset of 10.
                innerOffset = 0.5 * (mainDiameter - side * sqrt2);
            }

            // When both values are zero, the fallback is 10 strips, each one eightieth of the side
            // thick. For example, a side of 127.28 gives about 1.59.
            if (numStrips == 0 && stripThickness == 0)
            {
                numStrips = 10;
                stripThickness = 0.125 * side / numStrips;
            }
        }

        #endregion

        #region IHvacComponent Members

        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            if (mainDiameter <= 0.0001) //can't have 0 sized element, as it will complain about 0 length array
                return elements;

            // Failures are swallowed, and geometry built before the failure is kept.
            try
            {
              
                DPoint3d origin = DPoint3d.Zero;
                DVector3d normal = DVector3d.FromXYZ(0, 0, 0);

                GrilleCylinderEnd grilleCylinder = new GrilleCylinderEnd(mainDiameter, frameDiameter, length,
                    DVector3d.Zero, origin, normal, 0);
                elements.AddRange(grilleCylinder.Create3DElements());

                //Note that origin will be used as the binding element, which is the toro of the big cylinder
                origin = DPoint3d.FromXYZ(length, 0, 0);
                // innerOffset, numStrips and stripThickness come from setFittingDefaults, so Setup
                // must have run.
                DrawRoundCoverRectSlots grilleDrawing = new DrawRoundCoverRectSlots(innerOffset, mainDiameter,
                    frameDiameter, numStrips, stripThickness, origin, normal);
                elements.AddRange(grilleDrawing.Create3DElements());

            }
            catch (Exception)
            {

            }

            if (elements != null) { SetTypeAndSymbology(ref elements, BMdGraphicsType.Unique_Geometry); }

            return elements;
        }

        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            DPoint3d nextLoc = _ports[0].Location;
            // The center line runs from the port to X = LENGTH, matching the cylinder's extent.
            nextLoc.X += length;
            elements.Add(_app.CreateLineElement(_ports[0].Location, nextLoc));
            if (elements != null) { SetTypeAndSymbology(ref elements, BMdGraphicsType.CenterLine); }
            return elements;
        }

        /// <summary>
        /// Creates geometry of the HVAC component.
        /// </summary>
        /// <returns>an array of ElementHolders. ElementHolder is a wrapper around IElementHandle</returns>
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();
            try
            {
                // Setup must run first so the fields and port location used below are current.
                Setup();

                // 3D profile of fitting
                List<ElementHolder> profile3D = create3DProfile();
                if (profile3D != null) { _elements.AddRange(profile3D); }

                // HVAC Component insulation elements
                if (_insulationThickness > 0.001)
                {
                    _elements.AddRange(this.CreateInsulation());
                }

                // Physical connector standard end preps.
                _elements.AddRange(this.CreateHvacEndPreps());

                // center line
                _elements.AddRange(createCenterLine());

            }
            catch (Exception)
            {
            }
            return _elements;
        }
        #endregion

        #region Setup

        /// <summary>
        /// Sets up HVAC component with its properties.
        /// <remarks>Call necessary functions to create centerline elements/placement points and 3d elements/physical connectors.</remarks>
        /// </summary>
        public override void Setup()
        {
            //Prepadd basic placement point and collection
            base.Setup();

            // NOTE: Set Defaults - may be different from Dgn...
            setFittingDefaults();

            // Re-ceate ports using object port binding
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            // The port is fixed at the origin facing -X, and its diameter follows the main
            // diameter.
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Diameter = mainDiameter;

            // Ensure all placement points and line string are placed where they must be according to current properties.
            _placementPoints.Clear();
            // Placement points are rebuilt on every Setup, leaving exactly one, bound to the main
            // port.
            PlacementPoint pp1 = new PlacementPoint(mainPort);
            pp1.IsPort = true;
            _placementPoints.Add(pp1);
        }
        #endregion

        #region CreateInsulation
        /// <summary>
        /// Override as there is no insulation
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Always empty, so insulation adds no geometry.
            return new List<ElementHolder>();
        }
        #endregion

    }
}
