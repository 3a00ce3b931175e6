/*
 * Builds the geometry and two ports for a rectangular four-way grille on the side of a duct. The
 * main port sits at the origin facing -Y, and the run port sits at length plus mainPortOffset
 * facing +Y. Create3DElements calls Setup, which runs the base setup and then setFittingDefaults
 * to read the properties and derive the frame, opening and port offset; Setup then positions both
 * ports and rebuilds the placement points. create3DProfile draws the side grille body and places
 * the bar cover at the run port position. End preps and an optional centerline are added
 * afterwards, and insulation is always empty.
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
    public class HvacRectangularFourWayGrilleSide : HvacComponent
    {
        private double mainWidth;
        private double mainHeight;
        private double widthOffset;
        private double ductWidth;
        private double ductHeight;
        private double length;
        private double frameWidth;
        private double barThickness;
        private int numHorizontalBars;
        private int numVerticalBars;
        private string connectionType;
        private double innerHeight;
        private double innerWidth;
        private double frameHeight;
        private double frameThickness;
        private double mainPortOffset;
        private double frameSideOffset;
        private double frameTopOffset;

        RectangularGasPort mainPort;
        RectangularGasPort runPort;
        
        /// <summary>
        /// Both ports get a fixed HVAC_FLANGE_END end prep with zero length and size. IDs 1 and 2
        /// are the keys that Setup uses to find them again.
        /// </summary>
        public HvacRectangularFourWayGrilleSide()
        {
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;
            mainPort.isFixedEndprep = true;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            runPort.EndPreparation = "HVAC_FLANGE_END";
            runPort.EndPreparationLength = 0.0;
            runPort.EndPreparationSize = 0.0;
            runPort.isFixedEndprep = true;

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Must run before create3DProfile and the port placement in Setup, since both read
        /// mainPortOffset, length and the frame sizes.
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
            widthOffset = GetPropertyAsDouble("WIDTH_OFFSET", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
            // BOX_WIDTH and BOX_DEPTH give the duct size and are used only to derive
            // mainPortOffset.
            ductWidth = GetPropertyAsDouble("BOX_WIDTH", true);
            ductHeight = GetPropertyAsDouble("BOX_DEPTH", true);

            // Both offsets keep the FRAME_WIDTH property value before frameWidth is replaced with
            // the overall frame size.
            frameSideOffset = frameWidth;
            frameTopOffset = frameWidth;

            // FLUSH writes the near-zero length to the stored object as well as to the field used
            // for geometry.
            if (connectionType == "FLUSH")
            {
                _bmECObject.SetDoubleValue("LENGTH", 0.001);
                length = 0.001;
            }

            // With width 0.6 and FRAME_WIDTH 0.05, FLANGE_IN or FLUSH gives 0.5 and FLANGE_OUT
            // gives 0.7. Other types leave frameWidth at the property value and frameHeight
            // unchanged.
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

            // A WIDTH_OFFSET of 1 offsets by half the duct width, and any other value by half its
            // depth. With BOX_WIDTH 0.8 and BOX_DEPTH 0.5, that gives 0.4 or 0.25.
            if (widthOffset == 1)
                mainPortOffset = ductWidth / 2.0;
            else
                mainPortOffset = ductHeight / 2.0;

            if (barThickness < HvacUtil.GetGrilleMinValue(1))
                barThickness = HvacUtil.GetGrilleMinValue(1);

            // FLANGE_OUT keeps the opening at the duct size, while the other types use the reduced
            // frame size.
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


            // Uses 4% of the smaller side, so 0.6 by 0.4 gives 0.016.
            double tempWidthThick = 0.04 * mainWidth;
            double tempHeightThick = 0.04 * mainHeight;

            if (tempWidthThick > tempHeightThick)
                frameThickness = tempHeightThick;
            else
                frameThickness = tempWidthThick;

            // Both opening sides are raised to the HvacUtil grille minimum.
            if (innerWidth < HvacUtil.GetGrilleMinValue(45))
                innerWidth = HvacUtil.GetGrilleMinValue(45);
            if (innerHeight < HvacUtil.GetGrilleMinValue(45))
                innerHeight = HvacUtil.GetGrilleMinValue(45);

        }

        /// <summary>
        /// A caught exception still returns the elements built so far, with feature symbology
        /// applied.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                DPoint3d mainOrigin = DPoint3d.Zero;
                DVector3d mainFaceOrientationVector = DVector3d.FromXYZ(-1, 0, 0);

                GrilleCubeSide mainGrille = new GrilleCubeSide(mainWidth, mainHeight, mainPortOffset, frameWidth, frameHeight, length, DVector3d.Zero, mainOrigin, mainFaceOrientationVector, 0.0);
                elements.AddRange(mainGrille.Create3DElements());

                // The cover faces -Y and sits at the same point as the run port, Y = length +
                // mainPortOffset.
                mainFaceOrientationVector = DVector3d.FromXYZ(0, -1, 0);
                mainOrigin = DPoint3d.FromXYZ(0.0, length + mainPortOffset, 0.0);

                DrawRectCoverFourWay rectCover = new DrawRectCoverFourWay(ref _bmECObject, mainWidth, mainHeight, innerWidth, innerHeight,
                                                                    numHorizontalBars, numVerticalBars, barThickness, frameThickness,
                                                                    mainOrigin, mainFaceOrientationVector);

                elements.AddRange(rectCover.Create3DElements());
            }
            catch (System.Exception)
            {
            }

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.FEATURE_SYMBOLOGY);

            return elements;
        }

        /// <summary>
        /// Draws a line along +Y from the main port to the run port position.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            DPoint3d _toPoint = _ports[0].Location;

            _toPoint.Y += length + mainPortOffset;

            elements.Add(_app.CreateLineElement(_ports[0].Location, _toPoint));

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.CENTERLINE);

            return elements;
        }

        /// <summary>
        /// Rebuilds _elements on every call, and Setup runs first because the geometry reads its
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

        public override void Setup()
        {
            base.Setup();

            setFittingDefaults();

            // The ports are looked up by ID. A missing or non-rectangular entry yields null, and
            // that port is then left unplaced.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RectangularGasPort;

            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Width = mainWidth;
                mainPort.Height = mainHeight;
                mainPort.isFixedEndprep = true;
            }

            if (runPort != null)
            {
                // Width and height match the main port, so both ends share the grille face size.
                runPort.Location = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Width = mainWidth;
                runPort.Height = mainHeight;
                runPort.isFixedEndprep = true;
            }

            // Placement points are rebuilt from the current ports, one per port.
            _placementPoints.Clear();
            foreach (RectangularGasPort port in _ports)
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
