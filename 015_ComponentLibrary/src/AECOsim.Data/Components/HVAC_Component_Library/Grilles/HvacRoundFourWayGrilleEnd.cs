/*
 * Builds a round end-mounted grille with a four-way bar cover and one round port at the origin
 * facing -X. setFittingDefaults clamps the frame and bar sizes, then derives the square bar area,
 * its inset from the rim and the frame thickness from the main diameter. create3DProfile draws a
 * cylindrical base, then the cover at the end of the base, and it draws nothing for a near-zero
 * diameter. Create3DElements runs Setup first and always adds a centerline.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using Bentley.Building.Mechanical.Components;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;
    using ComponentLibrary.Common.DrawGeometry;
    using System;
    using System.Collections.Generic;

    public class HvacRoundFourWayGrilleEnd : HvacComponent
    {
        double mainDiameter;
        double length;
        double frameDiameter;
        double barThickness;
        int numHorizontalBars;
        int numVerticalBars;

        double frameThickness;
        double side;
        double innerOffset;
      
        //Ports
        private RoundGasPort mainPort;

        /// <summary>
        /// Creates the single round port with ID 1; Setup later finds it again by that ID.
        /// </summary>
        public HvacRoundFourWayGrilleEnd() : base()
        {
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(this.mainPort);
        }

        #region Private Functions

        /// <summary>
        /// Reads the properties, writes back the face and clamped frame diameters, and derives the
        /// sizes of the bar square.
        /// </summary>
        void setFittingDefaults()
        {
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            length = GetPropertyAsDouble("LENGTH", true);         // length of the grille (including the cover)
            frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            barThickness = GetPropertyAsDouble("BAR_THICKNESS", true);
            numHorizontalBars = GetPropertyAsInt("NUMBER_OF_HORIZONTAL_BARS", true);
            numVerticalBars = GetPropertyAsInt("NUMBER_OF_VERTICAL_BARS", true);

            // The face diameter is written back to always match the main diameter.
            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // The frame diameter cannot exceed the main diameter; the clamped value is also stored
            // on the element.
            if (frameDiameter > mainDiameter)
            {
                frameDiameter = mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
            }

            if (barThickness < HvacUtil.GetGrilleMinValue(1))
                barThickness = HvacUtil.GetGrilleMinValue(1);

            double sqrtTwo = Math.Sqrt(2);
            // These starting values are replaced below: innerOffset is always recomputed, and
            // frameThickness is clamped.
            innerOffset = 0.05 * mainDiameter;
            frameThickness = 0.05 * mainDiameter;
            // The square's side is chosen so that its diagonal is 90% of the diameter. For D =
            // 500, side = 450 / √2 ≈ 318.2.
            side = 0.9 * mainDiameter / sqrtTwo;

            double tempSide;
            if (side < HvacUtil.GetGrilleMinValue(100 / sqrtTwo))
            {
                side = HvacUtil.GetGrilleMinValue(100 / sqrtTwo);
            }

            // Set inner offsets
            tempSide = mainDiameter / sqrtTwo;
            // D / √2 is the side of a square whose diagonal equals the diameter. If the minimum
            // side pushed past it, the side is capped there and there is no inset; otherwise the
            // inset is half the gap between diameter and diagonal, for example 0.5 * (500 - 450) =
            // 25.
            if (side > tempSide)
            {
                side = tempSide;
                innerOffset = 0;
            }
            else
            {
                innerOffset = 0.5 * (mainDiameter - side * sqrtTwo);
            }

            // Set frame thickness 
            if (frameThickness < HvacUtil.GetGrilleMinValue(1))
            {
                frameThickness = HvacUtil.GetGrilleMinValue(1);
            }
            // The frame thickness is kept between the minimum and half the square's side. For D =
            // 500 it stays at 25, under the cap of about 159.
            if (frameThickness > (0.5 * side))
            {
                frameThickness = 0.5 * side;
            }
        }

        /// <summary>
        /// Create 3D profile
        /// </summary>
        /// <returns>list of elements making fitting</returns>
        List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();
            // A main diameter of 0.0001 or less returns an empty list, so no solids are drawn.
            if (this.mainDiameter <= 0.0001)
            {
                return retVal;
            }

            try
            {
                DPoint3d point = (DPoint3d)DVector3d.FromXYZ(0,0,0);
                DVector3d direction = DVector3d.FromXYZ(0,0,0);

                // Draw Cylinder Base
                GrilleCylinderEnd grilleBase = 
                    new GrilleCylinderEnd(mainDiameter, frameDiameter, length, DVector3d.Zero,
                    point, direction, 0);
                // An exception in either drawing step is swallowed, and the partial list is
                // returned and marked as solid.
                retVal.AddRange(grilleBase.Create3DElements());

                // Draw the Cover
                point = DPoint3d.FromXYZ(length, 0, 0);
                // The cover is placed at the end of the base, and it also receives the element
                // itself along with the derived inset and thickness.
                DrawRoundCoverFourWay fourWayObj =
                    new DrawRoundCoverFourWay(_bmECObject, mainDiameter, frameDiameter, innerOffset,
                    numHorizontalBars, numVerticalBars, barThickness, frameThickness, point, direction);
                retVal.AddRange(fourWayObj.Create3DElements());
            }
            catch (Exception)
            { }

            if (retVal != null)
            {
                SetTypeAndSymbology(ref retVal, BMdGraphicsType.Solid);
            }

            return retVal;
        }

        /// <summary>
        /// Create Centerline for the fitting
        /// </summary>
        /// <returns>list element representing the centerline</returns>
        List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();

            // The centerline runs along +X from the port for the grille length.
            DPoint3d point = _ports[0].Location;
            point.X += this.length;

            // Draw CenterLine
            retVal.Add(_app.CreateLineElement(_ports[0].Location, point));

            if (retVal != null)
            {
                SetTypeAndSymbology(ref retVal, BMdGraphicsType.CenterLine);
            }

            return retVal;
        }
        #endregion

        #region Public Functions

        /// <summary>
        ///  Create 3D Elements of the fitting
        /// </summary>
        /// <returns>List of Element Holder Identifiers</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Unlike the rectangular grilles, this class adds the centerline without checking
            // _addcenterline.
            this._elements = new List<ElementHolder>();

            try
            {
                Setup();

                List<ElementHolder> temp = create3DProfile();
                if (temp != null)
                    _elements.AddRange(temp);

                // CreateInsulation is overridden in this class to return an empty list, so this
                // branch adds nothing.
                if (this._insulationThickness > 0.001)
                {
                    _elements.AddRange(CreateInsulation());
                }

                _elements.AddRange(CreateHvacEndPreps());

                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            { }

            return _elements;
        }

        public override void Setup()
        {
            base.Setup();

            // The defaults must be set before the port is sized, because the port diameter comes
            // from mainDiameter.
            setFittingDefaults();  

            // Define Ports
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Diameter = mainDiameter;    

            this._placementPoints.Clear();
            PlacementPoint pt = new PlacementPoint(mainPort);
            pt.IsPort = true;
            this._placementPoints.Add(pt);
        }

        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }

        #endregion
    }
}
