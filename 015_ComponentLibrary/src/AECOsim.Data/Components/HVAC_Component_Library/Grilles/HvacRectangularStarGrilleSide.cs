/*
 * Builds a rectangular side-mounted star grille with two rectangular flanged ports. The main port
 * sits at the origin facing -Y, and the run port sits at the far end along +Y. setFittingDefaults
 * reads the sizes and derives the frame, the star and the distance from the main port to the face.
 * Both the port placement in Setup and the drawing in create3DProfile use length + mainPortOffset
 * as the distance to the far end. Create3DElements calls Setup first, so all derived fields are
 * fresh before any geometry is created.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using Bentley.Building.Mechanical.Components;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;
    using ComponentLibrary.Common.DrawGeometry;
    using System;
    using System.Collections.Generic;

    public class HvacRectangularStarGrilleSide : HvacComponent
    {
        double mainWidth;
        double mainHeight;
        double widthOffset;
        double ductWidth;
        double ductHeight;
        double length;
        double innerDiameter;
        double frameWidth;
        double slotThickness;
        int numSlots;
        string connectionType;

        double frameDiameter;
        double insideWidth;
        double insideHeight;
        double frameHeight;
        double mainPortOffset;
        double frameSideOffset;
        double frameTopOffset;

        /// <summary>
        /// Both port fields are looked up again by ID in each Setup, so they point to whatever
        /// ports the list holds at that time.
        /// </summary>
        private RectangularGasPort mainPort;            // main supply port
        private RectangularGasPort runPort;             // main run port  (left)

        /// <summary>
        /// Creates the main port with ID 1 and the run port with ID 2, both with a fixed flange end
        /// prep of zero length and size, and adds them in that order.
        /// </summary>
        public HvacRectangularStarGrilleSide()
            : base()
        {
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_FLANGE_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        #region Private Functions

        /// <summary>
        /// Same sizing rules as the end-mounted star grille, plus an offset from the main port to
        /// the grille face that is based on the box size.
        /// </summary>
        void setFittingDefaults()
        {
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            length = GetPropertyAsDouble("LENGTH", true);         // length of the grille (including the cover)
            frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
            innerDiameter = GetPropertyAsDouble("INNER_DIAMETER", true);
            slotThickness = GetPropertyAsDouble("SLOT_THICKNESS", true);
            numSlots = GetPropertyAsInt("NUMBER_OF_SLOTS", true);
            widthOffset = GetPropertyAsDouble("WIDTH_OFFSET", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
            // The box width and depth are read as the duct size here; they are used only to derive
            // mainPortOffset.
            ductWidth = GetPropertyAsDouble("BOX_WIDTH", true);
            ductHeight = GetPropertyAsDouble("BOX_DEPTH", true);

            // The offsets keep the FRAME_WIDTH property value, because frameWidth is overwritten
            // below with the total frame width.
            frameSideOffset = frameWidth;
            frameTopOffset = frameWidth;

            // FLUSH writes a near-zero length back to the element and uses it locally.
            if (connectionType == "FLUSH")
            {
                this._bmECObject.SetDoubleValue("LENGTH", 0.001);
                length = 0.001;
            }

            if (connectionType == "FLANGE_IN" ||
                connectionType == "FLUSH")
            {
                // For example, 400 x 300 with FRAME_WIDTH 20 gives a 360 x 260 frame inside the
                // face, or 440 x 340 for FLANGE_OUT.
                frameWidth = mainWidth - 2 * frameSideOffset;
                frameHeight = mainHeight - 2 * frameTopOffset;
            }
            else if (connectionType == "FLANGE_OUT")
            {
                frameWidth = mainWidth + 2 * frameSideOffset;
                frameHeight = mainHeight + 2 * frameTopOffset;
            }

            // Only a WIDTH_OFFSET of exactly 1 selects half the box width; any other value uses
            // half the depth. For example, a 600 x 400 box gives 300 or 200.
            if (widthOffset == 1)
            {
                this.mainPortOffset = ductWidth / 2;
            }
            else
            {
                this.mainPortOffset = ductHeight / 2;
            }

            // A zero inner diameter gets a placeholder value here; the clamps at the end of this
            // method then set its final value.
            if (innerDiameter == 0)
            {
                innerDiameter = 2;
            }

            if (slotThickness < HvacUtil.GetGrilleMinValue(1))
                slotThickness = HvacUtil.GetGrilleMinValue(1);

            // Flanges outside the face leave the full main face open for the star; otherwise the
            // star fits inside the frame opening.
            if (connectionType == "FLANGE_OUT")
            {
                insideWidth = mainWidth;
                insideHeight = mainHeight;
            }
            else
            {
                insideWidth = frameWidth;
                insideHeight = frameHeight;
            }

            // Set Default Diameter Value
            if (insideWidth > insideHeight)
            {
                // The star diameter is the shorter side of the opening, then it is raised to the
                // floor returned by GetGrilleMinValue(90) if needed.
                frameDiameter = insideHeight;
            }
            else
            {
                frameDiameter = insideWidth;
            }

            // Implement minimum and maximum value logic
            if(frameDiameter < HvacUtil.GetGrilleMinValue(90))
                frameDiameter = HvacUtil.GetGrilleMinValue(90);
            
            // The half-diameter cap is applied before the minimum, so the minimum wins when both
            // limits conflict.
            if (innerDiameter > (0.5 * frameDiameter))
                innerDiameter = 0.5 * frameDiameter;
            // Implement minimum and maximum value logic
            if(innerDiameter < HvacUtil.GetGrilleMinValue(10))
                    innerDiameter = HvacUtil.GetGrilleMinValue(10);
                
        }

        /// <summary>
        /// Create 3D profile
        /// </summary>
        /// <returns>list of elements making fitting</returns>
        List<ElementHolder> create3DProfile()
        {
            // An exception in either drawing step is swallowed, and the elements created so far
            // are still returned and marked as solid.
            List<ElementHolder> retVal = new List<ElementHolder>();

            try
            {
                DPoint3d point = DPoint3d.Zero;
                DVector3d direction = DVector3d.FromXYZ(-1, 0, 0);
                DVector3d normal = DVector3d.FromXYZ(0, 0, 1);

                // Draw Cube Bottom
                GrilleCubeSide grilleCube =
                    new GrilleCubeSide(mainWidth, mainHeight, mainPortOffset, frameWidth, frameHeight, 
                    length, DVector3d.Zero, point, direction, 0);
                // The box is drawn from the origin along -X, using the port offset so that it
                // reaches the face.
                retVal.AddRange(grilleCube.Create3DElements());

                // Draw The Star
                direction = DVector3d.FromXYZ(0, -1, 0);
                // The star faces -Y and sits at the same point where Setup places the run port.
                point = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
                DrawRectCoverStar starObj =
                    new DrawRectCoverStar(insideWidth, insideHeight, frameDiameter, innerDiameter,
                    numSlots, slotThickness, point, direction);
                retVal.AddRange(starObj.Create3DElements());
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

            DPoint3d point = _ports[0].Location;
            // The centerline runs from the main port up to the run port location.
            point.Y += length + mainPortOffset;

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
            // A new list is created on each call; Setup runs first so that the sizes and ports
            // used below are current.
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

                if (this._addcenterline)
                    _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            { }
            return _elements;
        }

        /// <summary>
        /// setFittingDefaults must run before the ports are positioned, because the run port
        /// location depends on length and mainPortOffset.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            // The ports are found by ID rather than by position in the list; if a port is missing,
            // its block below is skipped.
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
                // The run port uses the same width and height as the main port, at the end of the
                // grille facing +Y.
                runPort.Location = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Width = mainWidth;
                runPort.Height = mainHeight;
                runPort.isFixedEndprep = true;
            }

            // One port placement point is rebuilt for each port; the loop casts every port in the
            // list to RectangularGasPort.
            this._placementPoints.Clear();
            PlacementPoint pt;
            foreach (RectangularGasPort port in this._ports)
            {
                pt = new PlacementPoint(port);
                pt.IsPort = true;
                this._placementPoints.Add(pt);
            }
        }

        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }

        #endregion
    }
}
