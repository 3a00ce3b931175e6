/*
 * Builds the 3D solid for a side-wall register on a round duct: a saddle-shaped base whose
 * underside follows the duct's circle, a rectangular frame with an opening cut from it, and a row
 * of cover bars. Create3DElements calls Setup first. Setup reads and corrects the size properties
 * through setFittingDefaults, then places the single round port at the origin. create3DProfile and
 * createCenterLine then read those corrected fields. Corrected sizes are written back to the
 * component's properties, and Create3DElements and create3DProfile catch exceptions and return the
 * elements built up to that point.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacSideWallRegister : HvacComponent
    {
        #region Public Methods
        /// <summary>
        /// Setup later looks the port up by ID 1, so a port with another ID would never get its
        /// location or diameter set.
        /// </summary>
        public HvacSideWallRegister()
        {
            mainPort = new RoundGasPort();

            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            _ports.Add(mainPort);
        }
        #endregion
        #region Private methods

        /// <summary>
        /// The checks run in order, and each one sees the values fixed by the checks before it;
        /// every change is also stored back with SetPropertyAsDouble.
        /// </summary>
        private void setFittingDefaults() // setup and resolve localized vars
        {
            // step 1 - get input values
            length = GetPropertyAsDouble("LENGTH", true);
            width = GetPropertyAsDouble("WIDTH", true);
            frameLength = GetPropertyAsDouble("FRAME_LENGTH", true);
            frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
            ductDiameter = GetPropertyAsDouble("DUCT_DIAMETER", true);
            thickness = GetPropertyAsDouble("THICKNESS", true);

            // Both fallbacks pass through HvacUtil.ConvertValue; defDiameter is the default
            // diameter, the default length and the smallest allowed frame width.
            double defDiameter = HvacUtil.ConvertValue(1.0);
            double defThickness = HvacUtil.ConvertValue(.125);
            // Holds the diameter as read, before the default below can replace it, because the
            // frame-width cap compares against this input value; with a diameter of 0 the cap sets
            // frameWidth to 0 and the next check raises it to defDiameter.
            double savedDia = ductDiameter;

            // step 2 - resolve logical problems
            if (thickness <= 0) { thickness = defThickness; SetPropertyAsDouble("THICKNESS", thickness, true); }
            if (ductDiameter <= 0) { ductDiameter = defDiameter; SetPropertyAsDouble("DUCT_DIAMETER", ductDiameter, true); }
            if (length <= 0) { length = defDiameter; SetPropertyAsDouble("LENGTH", length, true); }
            // Keeps the frame narrower than the duct, e.g. DUCT_DIAMETER 12 with FRAME_WIDTH 14
            // gives 10.8; create3DProfile takes the square root of (diameter/2)² −
            // (frameWidth/2)², which needs the frame to be the narrower one.
            if (frameWidth >= savedDia) { frameWidth = savedDia * 0.9; SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true); }
            if (frameWidth < defDiameter) { frameWidth = defDiameter; SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true); }
            // The opening must fit inside the frame, so an oversize width is cut to 90% of it:
            // WIDTH 11 on a 10.8 frame becomes 9.72.
            if (frameWidth < width) { width = frameWidth * 0.9; SetPropertyAsDouble("WIDTH", width, true); }
            // Runs after the LENGTH default, so a defaulted length is also held inside the frame.
            if (frameLength < length) { length = frameLength * 0.9; SetPropertyAsDouble("LENGTH", length, true); }

            // calculate depth and offset
            depth = thickness + _insulationThickness;
            // depth above adds any insulation to the sheet thickness; it sets how far the flat top
            // sits above the arc ends. The duct radius set here is the arc radius of the base.
            mainPortOffset = (ductDiameter / 2);

        }
        /// <summary>
        /// Lofts four surfaces between two duct-side arcs and the flat lines above them, then adds
        /// a frame ring and cover bars. The bars enter the list before the gathered solid, so an
        /// exception keeps whatever was added up to that point.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();

            try
            {
                ElementHolder[] baseElements = new ElementHolder[8];

                DPoint3d[] GProfilePoints = new DPoint3d[16];//we will use these nodes/points to create the edge curves
                double halfLFrameLength = frameLength / 2;//stored value we will use a few times
                // Height of the arc ends above the duct axis: for diameter 12 and frame width
                // 10.8, sqrt(36 − 29.16) ≈ 2.62.
                double yOffset = Math.Sqrt(Math.Pow(mainPortOffset, 2) - (Math.Pow(frameWidth / 2, 2)));//we use the difference among frame width and mainportoffset
                GProfilePoints[0] = DPoint3d.FromXYZ(1 * (halfLFrameLength), yOffset, 1 * (frameWidth / 2));
                // The middle point lies on the duct axis at exactly mainPortOffset from points 0
                // and 2, so each arc follows the duct's round wall across the frame width.
                GProfilePoints[1] = DPoint3d.FromXYZ(halfLFrameLength, 0, 0);
                GProfilePoints[2] = DPoint3d.FromXYZ(1 * (halfLFrameLength), yOffset, -1 * (frameWidth / 2));

                GProfilePoints[3] = DPoint3d.FromXYZ(-1 * (halfLFrameLength), yOffset, 1 * (frameWidth / 2));
                GProfilePoints[4] = DPoint3d.FromXYZ(-halfLFrameLength, 0, 0);
                GProfilePoints[5] = DPoint3d.FromXYZ(-1 * (halfLFrameLength), yOffset, -1 * (frameWidth / 2));

                // Points 6, 8, 9 and 11 sit straight above the arc ends, raised by depth, and form
                // the flat top edges.
                GProfilePoints[6] = DPoint3d.FromXYZ(1 * (halfLFrameLength), yOffset + depth, 1 * (frameWidth / 2));
                GProfilePoints[7] = DPoint3d.Zero;
                GProfilePoints[8] = DPoint3d.FromXYZ(1 * (halfLFrameLength), yOffset + depth, -1 * (frameWidth / 2));

                GProfilePoints[9] = DPoint3d.FromXYZ(-1 * (halfLFrameLength), yOffset + depth, 1 * (frameWidth / 2));
                GProfilePoints[10] = DPoint3d.Zero;
                GProfilePoints[11] = DPoint3d.FromXYZ(-1 * (halfLFrameLength), yOffset + depth, -1 * (frameWidth / 2));

                baseElements[0] = _app.CreateArcElement(GProfilePoints[0], GProfilePoints[1], GProfilePoints[2]);
                baseElements[1] = _app.CreateArcElement(GProfilePoints[3], GProfilePoints[4], GProfilePoints[5]);
                baseElements[2] = _app.CreateLineElement(GProfilePoints[6], GProfilePoints[8]);
                baseElements[3] = _app.CreateLineElement(GProfilePoints[9], GProfilePoints[11]);
                baseElements[4] = _app.CreateLineElement(GProfilePoints[0], GProfilePoints[6]);
                baseElements[5] = _app.CreateLineElement(GProfilePoints[3], GProfilePoints[9]);
                baseElements[6] = _app.CreateLineElement(GProfilePoints[2], GProfilePoints[8]);
                baseElements[7] = _app.CreateLineElement(GProfilePoints[5], GProfilePoints[11]);


                BMGatheredElement gatheredElem = _app.CreateGatheredElement();
                // The first two lofts close the ends (arc to top line) and the last two close the
                // long sides at +z and −z (pairs of rising lines).
                gatheredElem.AddLoftingSurface(baseElements[0], baseElements[2], BMdGraphicsType.Solid);
                gatheredElem.AddLoftingSurface(baseElements[1], baseElements[3], BMdGraphicsType.Solid);
                gatheredElem.AddLoftingSurface(baseElements[4], baseElements[5], BMdGraphicsType.Solid);
                gatheredElem.AddLoftingSurface(baseElements[6], baseElements[7], BMdGraphicsType.Solid);

                // Outer rectangle of the frame, frameLength by frameWidth; savedData1 is the
                // opening, length by width, which AddDifference removes from it.
                BMechEndData savedData = new BMechEndData();
                savedData.Width = this.frameLength;
                savedData.Depth = this.frameWidth;
                savedData.Shape = BMdEndShape.Rectangular;
                savedData.Discipline = _discipline;

                BMechEndData savedData1 = new BMechEndData();
                savedData1.Width = this.length; ;
                savedData1.Depth = this.width;
                savedData1.Shape = BMdEndShape.Rectangular;
                savedData1.Discipline = _discipline;

                // AddDifference gets a zero offset, so the frame's placement comes from this
                // cursor set-up on the flat top, which must happen before that call.
                gatheredElem.Cursor.Initialize();
                gatheredElem.Cursor.Location = DPoint3d.FromXYZ(0, yOffset + depth, 0);
                gatheredElem.Cursor.Rotate(BMdCursorDirection.UP, Angle.DegreesToRadians(-90.0));

                gatheredElem.AddDifference(savedData, savedData1, DPoint3d.Zero, BMdComponentType.NonPlacement, BMdGraphicsType.Solid);

                DPoint3d origin = DPoint3d.FromXYZ(0, yOffset + depth, 0);
                DVector3d wallNormal = DVector3d.FromXYZ(0, -1.0, 0.0);
                double barDiameter = HvacUtil.ConvertValue(0.5);
                // The cast truncates width over 1.5 bar diameters: with barDiameter 0.5 and width
                // 10, 10 / 0.75 = 13.3 gives 13 bars.
                int numBars = (int)(width / (barDiameter * 1.5));
                // Bars share the frame's plane at yOffset + depth, with the normal pointing −Y
                // back toward the duct.
                DrawRectCoverBars drawRectCoverBar = new DrawRectCoverBars(frameLength, frameWidth, length, width, numBars, barDiameter, "VERTICAL", origin, wallNormal);
                newElements.AddRange(drawRectCoverBar.Create3DElements());

                newElements.Add(gatheredElem.Create());
            }
            catch (Exception) { }
            return newElements;
        }
        /// <summary>
        /// Runs from the port, which Setup places at the origin, to x = length/2, so Setup must
        /// have run first.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();

            newElements.Add(_app.CreateLineElement(_ports[0].Location, DPoint3d.FromXYZ(length / 2, 0, 0)));

            //This sets the type and symbology of all the elements in this group.  
            //You should do this on all the elements that you create so that they 
            // are not just the active color and symbology.  If the return is null,
            //that means the the component does not have the corresponding ec property
            if (newElements != null) SetTypeAndSymbology(ref newElements, BMdGraphicsType.CenterLine);
            return newElements;
        }
        #endregion
        #region Public Methods
        //------------------------------------------------------------------
        public override List<ElementHolder> Create3DElements()
        {
            // Replaced on every call, so a second call does not add to the first call's geometry.
            _elements = new List<ElementHolder>();
            try
            {

                ////These routines setup all the varables needed for the drawing.
                Setup();

                ////Create the 3D profile
                List<ElementHolder> pElements = create3DProfile();
                if (pElements != null)
                {
                    // Only the profile gets Solid symbology here; the center line sets its own,
                    // and end-prep elements are added as returned.
                    SetTypeAndSymbology(ref pElements, BMdGraphicsType.Solid);
                    _elements.AddRange(pElements);
                }

                // Skips negligible insulation; CreateInsulation here returns an empty list in any
                // case.
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                //Adding end prep fittings as required
                _elements.AddRange(CreateHvacEndPreps());

                ////Create center line geometry
                if (_addcenterline)
                {
                    _elements.AddRange(createCenterLine());
                }
            }
            catch (Exception) { }
            return _elements;
        }
        //------------------------------------------------------------------
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> newElements = new List<ElementHolder>(); //List to hold the new elements created

            return newElements;
        }

        /// <summary>
        /// base.Setup runs first, then the property corrections, then the port update, so the port
        /// diameter uses the corrected duct diameter.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            //Ensure that port geometry is up to date with current properties
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            // Without a port of ID 1 the port geometry is left as it was.
            if (mainPort != null)
            {
                // Port at the origin pointing −Y, away from the register body that create3DProfile
                // builds at positive Y.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                mainPort.Diameter = ductDiameter;
                mainPort.isFixedEndprep = true;

                // Writes back into slot 0, where the constructor placed the ID-1 port.
                _ports[0] = mainPort;
            }
            //Setup the ports
            foreach (Port port in _ports)
            {
                PlacementPoint point = new PlacementPoint(port);
                point.IsPort = true;
                _placementPoints.Add(point);
            }
        }
        #endregion
        #region Data Members
        private double ductDiameter;
        private double length;
        private double width;
        private double frameLength;
        private double frameWidth;
        private double thickness;
        /// <summary>
        /// Duct radius; the arc radius of the base in create3DProfile.
        /// </summary>
        private double mainPortOffset;
        /// <summary>
        /// Thickness plus insulation; the height of the flat top above the arc ends.
        /// </summary>
        private double depth;
        private RoundGasPort mainPort;
        #endregion
    }
}
