/*
 * Builds the 3D geometry and the single connection port for a rectangular four-way grille on the
 * end of a duct, with either a rectangular or a round connection. Create3DElements first calls
 * Setup, which runs the base setup and then setFittingDefaults to read the component properties
 * into fields and derive the frame and opening sizes. Setup then picks and positions the port from
 * CONNECTION_PROFILE and rebuilds the placement points. create3DProfile draws the grille body at
 * the origin, the bar cover further along X, and a collar cylinder when the round port is active.
 * End preps and an optional centerline follow, and insulation is always empty.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRectangularFourWayGrilleEnd : HvacComponent
    {
        private double mainWidth;
        private double mainHeight;
        private double length;
        private double frameWidth;
        private double barThickness;
        private int numHorizontalBars;
        private int numVerticalBars;
        private double innerHeight;
        private double innerWidth;
        private double frameHeight;
        private double frameThickness;
        private double frameSideOffset;
        private double frameTopOffset;
        private double connectionDiameter;
        private double connectionLength;
        private string connectionProfile;
        private string connectionType;
        RectangularGasPort mainPort_rect;
        RoundGasPort mainPort_round;

        /// <summary>
        /// Starts with a rectangular port as ID 1 so _ports has one entry before Setup runs; Setup
        /// may replace it with a round port.
        /// </summary>
        public HvacRectangularFourWayGrilleEnd()
        {
            mainPort_round = null;
            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";
            _ports.Add(mainPort_rect);
        }

        /// <summary>
        /// Fills every sizing field that create3DProfile and Setup read, so it must run before
        /// either of them uses those fields.
        /// </summary>
        private void setFittingDefaults()
        {
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            length = GetPropertyAsDouble("LENGTH", true);
            frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
            barThickness = GetPropertyAsDouble("BAR_THICKNESS", true);
            numHorizontalBars = GetPropertyAsInt("NUMBER_OF_HORIZONTAL_BARS", true);
            numVerticalBars = GetPropertyAsInt("NUMBER_OF_VERTICAL_BARS", true);

            connectionDiameter = GetPropertyAsDouble("CONNECTION_DIAMETER", true);

            // Caps the round connection only when it exceeds both sides, and then sets it to the
            // smaller side: with width 0.6 and height 0.4, a diameter of 0.7 becomes 0.4, while
            // 0.5 is kept.
            if (connectionDiameter > mainHeight && connectionDiameter > mainWidth)
            {
                if ((mainWidth - mainHeight) >= 0.0)
                    connectionDiameter = mainHeight;
                else
                    connectionDiameter = mainWidth;
            }

            connectionLength = GetPropertyAsDouble("CONNECTION_LENGTH", true);
            connectionProfile = GetPropertyAsString("CONNECTION_PROFILE", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);

            // A rectangular connection has no collar, so the cover lands at X = length and no
            // cylinder length is added.
            if (connectionProfile.Equals("RECTANGULAR"))
                connectionLength = connectionDiameter = 0.0;

            SetPropertyAsDouble("BOX_WIDTH", mainWidth, true);
            SetPropertyAsDouble("BOX_DEPTH", mainHeight, true);

            // Both offsets keep the FRAME_WIDTH property value, because frameWidth is overwritten
            // below with the overall frame size.
            frameSideOffset = frameWidth;
            frameTopOffset = frameWidth;

            // FLUSH sets the near-zero length both on the stored object and in the field that the
            // geometry uses.
            if (connectionType == "FLUSH")
            {
                _bmECObject.SetDoubleValue("LENGTH", 0.001);
                length = 0.001;
            }

            // With width 0.6 and FRAME_WIDTH 0.05, FLANGE_IN or FLUSH gives a frame width of 0.5
            // and FLANGE_OUT gives 0.7. Any other type leaves frameWidth at the property value and
            // frameHeight unchanged.
            if (connectionType == "FLANGE_IN" || connectionType == "FLUSH")
            {
                frameWidth = mainWidth - (2 * frameSideOffset);
                frameHeight = mainHeight - (2 * frameTopOffset);

            }
            else if (connectionType == "FLANGE_OUT")
            {
                frameWidth = mainWidth + (2 * frameSideOffset);
                frameHeight = mainHeight + (2 * frameTopOffset);
            }

            if (barThickness < HvacUtil.GetGrilleMinValue(1))
                barThickness = HvacUtil.GetGrilleMinValue(1);

            // For FLANGE_OUT the frame lies outside the duct, so the opening keeps the duct size.
            // Otherwise the opening is the reduced frame size.
            if (connectionType == "FLANGE_OUT")
            {
                innerWidth = mainWidth;
                innerHeight = mainHeight;
            }
            else
            {
                innerWidth = frameWidth;
                innerHeight = frameHeight;
            }

            // The frame thickness is 4% of the smaller side: 0.6 by 0.4 gives 0.016.
            double tempWidthThick = 0.04 * mainWidth;
            double tempHeightThick = 0.04 * mainHeight;

            if (tempWidthThick > tempHeightThick)
                frameThickness = tempHeightThick;
            else
                frameThickness = tempWidthThick;

            // Both opening sides are raised to the HvacUtil grille minimum, so a large FRAME_WIDTH
            // can't make the opening zero or negative.
            if (innerWidth < HvacUtil.GetGrilleMinValue(45))
                innerWidth = HvacUtil.GetGrilleMinValue(45);
            if (innerHeight < HvacUtil.GetGrilleMinValue(45))
                innerHeight = HvacUtil.GetGrilleMinValue(45);
        }

        /// <summary>
        /// If an exception occurs, it is caught and the pieces built so far are still returned,
        /// tagged with feature symbology.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                DPoint3d mainOrigin = DPoint3d.Zero;
                DVector3d mainFaceOrientationVector = DVector3d.Zero;

                GrilleCubeEnd mainGrille = new GrilleCubeEnd(mainWidth, mainHeight, frameWidth, frameHeight, length, DVector3d.Zero, mainOrigin, mainFaceOrientationVector, 0.0,
                                                    connectionDiameter, connectionLength);
                elements.AddRange(mainGrille.Create3DElements());

                // The cover starts where the body and the connection collar end along X.
                mainOrigin = DPoint3d.FromXYZ(length + connectionLength, 0.0, 0.0);

                DrawRectCoverFourWay rectCover = new DrawRectCoverFourWay(ref _bmECObject, mainWidth, mainHeight, innerWidth, innerHeight,
                                                                    numHorizontalBars, numVerticalBars, barThickness, frameThickness,
                                                                    mainOrigin, mainFaceOrientationVector);

                elements.AddRange(rectCover.Create3DElements());

                // mainPort_round is non-null only after Setup has chosen the ROUND profile, so the
                // cylinder is drawn only for round connections.
                if (mainPort_round != null)
                {
                    mainFaceOrientationVector = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    mainOrigin = DPoint3d.Zero;

                    Cylinder connection = new Cylinder(connectionDiameter, connectionDiameter, connectionLength, DVector3d.Zero, mainOrigin, mainFaceOrientationVector,
                                                0);

                    elements.AddRange(connection.Create3DElements());
                }

            }
            catch (System.Exception)
            {
            }

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.FEATURE_SYMBOLOGY);

            return elements;
        }
        /// <summary>
        /// Draws a line from the port location along +X for the body length. It relies on Setup
        /// having placed _ports[0].
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            DPoint3d _toPoint = _ports[0].Location;

            _toPoint.X += length;

            elements.Add(_app.CreateLineElement(_ports[0].Location, _toPoint));

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.CENTERLINE);

            return elements;
        }

        /// <summary>
        /// Rebuilds _elements on every call. Setup runs first because all geometry reads its
        /// fields. An exception returns the elements added up to that point.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();

            try
            {
                Setup();

                List<ElementHolder> temp = create3DProfile();
                if (temp != null)
                    _elements.AddRange(temp);

                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                _elements.AddRange(CreateHvacEndPreps());

                if (_addcenterline)
                    _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// If CONNECTION_PROFILE is neither RECTANGULAR nor ROUND, the port fields keep whatever
        /// they held before.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            setFittingDefaults();

            if (connectionProfile.Equals("RECTANGULAR"))
            {
                // Reuses the existing port with ID 1 when it is rectangular and otherwise creates
                // a new one.
                mainPort_rect = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort ?? new RectangularGasPort();
                mainPort_round = null;
            }
            else if (connectionProfile.Equals("ROUND"))
            {
                mainPort_round = new RoundGasPort();
                mainPort_rect = null;
            }

            if (mainPort_rect != null)
            {
                mainPort_rect.ID = 1;
                mainPort_rect.Name = "MAIN_PORT";
                mainPort_rect.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort_rect.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort_rect.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;

                // Overwrites slot 0 instead of adding, so the list keeps one port.
                _ports[0] = mainPort_rect;
                mainPort_round = null;
            }
            else if (mainPort_round != null)
            {
                mainPort_round.ID = 1;
                mainPort_round.Name = "MAIN_PORT";
                mainPort_round.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort_round.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort_round.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort_round.Diameter = connectionDiameter;
                // Clears the list, so the round port becomes the only port.
                _ports.Clear();
                _ports.Add(mainPort_round);
                mainPort_rect = null;
            }
            // Placement points are rebuilt from the current ports, one each.
            _placementPoints.Clear();
            foreach (GasPort port in _ports)
            {
                PlacementPoint placement = new PlacementPoint(port);
                placement.IsPort = true;
                _placementPoints.Add(placement);
            }
        }

        /// <summary>
        /// Returns an empty list, so insulation adds no geometry.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            return elements;
        }
    }
}
