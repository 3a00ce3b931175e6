/*
 * Builds a rectangular end-mounted star grille: it reads the grille's sizes from its properties,
 * clamps and derives the frame, star and neck sizes, and then draws a box end, a star cover and,
 * for a round connection, a cylindrical neck. Create3DElements always calls Setup first, and Setup
 * runs setFittingDefaults before it places the ports, so every drawing method relies on fields set
 * during that pass. The connection profile decides whether the single port with ID 1 is
 * rectangular or round. For a rectangular profile, the port list is updated in place; for a round
 * one, the list is rebuilt around a new round port.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using Bentley.Building.Mechanical.Components;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;
    using ComponentLibrary.Common.DrawGeometry;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Sizes are recalculated from the element's properties on every Setup, so these fields only
    /// hold meaningful values after Setup has run.
    /// </summary>
    public class HvacRectangularStarGrilleEnd : HvacComponent
    {
        double mainWidth;
        double mainHeight;
        double length;
        double innerDiameter;
        double frameWidth;
        double slotThickness;
        int numSlots;
        double frameDiameter;
        double insideWidth;
        double insideHeight;
        double frameHeight;
        double frameSideOffset;
        double frameTopOffset;

        double connectionDiameter;
        double connectionLength;
        string connectionProfile;
        string connectionType;

        // 1 Rectangular, 1 Round
        private RectangularGasPort mainPort_rect;
        /// <summary>
        /// At most one of the two port fields is non-null after Setup; which one depends on
        /// CONNECTION_PROFILE.
        /// </summary>
        private RoundGasPort mainPort_round;
             
        /// <summary>
        /// Starts with a rectangular main port with ID 1, so the port list is never empty before
        /// the first Setup; Setup may later swap it for a round port.
        /// </summary>
        public HvacRectangularStarGrilleEnd() : base()
        {
            this.mainPort_round = null;

            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";  
            _ports.Add(this.mainPort_rect);
        }

        #region Private Functions

        /// <summary>
        /// Reads the properties and derives the drawing sizes; steps later in this method depend on
        /// values computed earlier in it.
        /// </summary>
        void setFittingDefaults()
        {
            mainWidth       = GetPropertyAsDouble("MAIN_WIDTH", true);
            mainHeight      = GetPropertyAsDouble("MAIN_HEIGHT", true);
            length          = GetPropertyAsDouble("LENGTH", true);         // length of the grille (including the cover)
            frameWidth      = GetPropertyAsDouble("FRAME_WIDTH", true);
            innerDiameter   = GetPropertyAsDouble("INNER_DIAMETER", true);
            slotThickness   = GetPropertyAsDouble("SLOT_THICKNESS", true);
            numSlots        = GetPropertyAsInt("NUMBER_OF_SLOTS", true);

            connectionDiameter = GetPropertyAsDouble("CONNECTION_DIAMETER", true);
            // The diameter is only reduced when it exceeds both sides, and then it becomes the
            // smaller side. For example, with 400 x 300 and a diameter of 500 it becomes 300; a
            // diameter of 350 is larger than only the height, so it stays 350.
            if(this.connectionDiameter > this.mainHeight && this.connectionDiameter > this.mainWidth)
            {
                connectionDiameter = (mainWidth - mainHeight) >= 0 ? mainHeight : mainWidth;
            }
            connectionLength    = GetPropertyAsDouble("CONNECTION_LENGTH", true);
            connectionProfile   = GetPropertyAsString("CONNECTION_PROFILE", true);
            connectionType      = GetPropertyAsString("CONNECTION_TYPE", true);

            // A rectangular profile draws no neck, so zeroing these also keeps the star from being
            // pushed forward by connectionLength in create3DProfile.
            if (connectionProfile.Equals("RECTANGULAR"))
            {
                //Set connection diameter and length to zero
                connectionLength = connectionDiameter = 0;
            }

            // New Extended Box
            SetPropertyAsDouble("BOX_WIDTH", mainWidth, true);
            // Writes the box size back to the element so that it follows the main face size.
            SetPropertyAsDouble("BOX_DEPTH", mainHeight, true);
            
            // Start with a uniform frame width and calculate the offsets later.
            frameSideOffset = frameWidth;
            // The offsets keep the FRAME_WIDTH property value, because frameWidth is overwritten
            // below with the total frame width.
            frameTopOffset  = frameWidth;

            if (connectionType == "FLUSH")
            {
                // FLUSH forces a near-zero grille length on the element and locally, so the box is
                // drawn as a thin slab.
                this._bmECObject.SetDoubleValue("LENGTH", 0.001);
                length = 0.001;
            }

            if (connectionType == "FLANGE_IN" ||
                connectionType == "FLUSH")
            {
                // Flanges inside the face shrink the frame. For example, 400 x 300 with
                // FRAME_WIDTH 20 gives 360 x 260, while FLANGE_OUT gives 440 x 340.
                frameWidth  = mainWidth - 2 * frameSideOffset;
                frameHeight = mainHeight - 2 * frameTopOffset;
            }
            else if (connectionType == "FLANGE_OUT")
            {
                frameWidth  = mainWidth + 2 * frameSideOffset;
                frameHeight = mainHeight + 2 * frameTopOffset;
            }

            if (innerDiameter == 0)
            {
                // A zero inner diameter gets a placeholder value here; the clamps at the end of
                // this method then set its final value.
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
                // The star's diameter is the shorter side of the opening, so it fits in both
                // directions.
                frameDiameter = insideHeight;
            }
            else
            {
                frameDiameter = insideWidth;
            }

            // Implement minimum and maximum value logic
            if(frameDiameter < HvacUtil.GetGrilleMinValue(90))
                frameDiameter = HvacUtil.GetGrilleMinValue(90);
            
            // The inner diameter is capped at half the star diameter before the minimum is
            // applied, so if both limits conflict the minimum wins. For example, a frame diameter
            // of 260 with an inner diameter of 200 gives 130.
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
            // An exception in any drawing step is swallowed, so the method returns whatever
            // elements were created before the failure.
            List<ElementHolder> retVal = new List<ElementHolder>();

            try
            {
                DPoint3d point = DPoint3d.Zero;
                DVector3d direction = DVector3d.Zero;

                // Draw Cube End
                GrilleCubeEnd grilleCube =
                    new GrilleCubeEnd(mainWidth, mainHeight, frameWidth, frameHeight, length,
                    DVector3d.Zero, point, direction, 0, connectionDiameter, connectionLength);
                // The box end is drawn from the origin along the default direction with the neck
                // sizes passed in; the star is placed at the far end of the box plus the neck.
                retVal.AddRange(grilleCube.Create3DElements());

                // Draw The Star
                point = DPoint3d.FromXYZ(length + connectionLength, 0, 0);
                DrawRectCoverStar starObj =
                    new DrawRectCoverStar(insideWidth, insideHeight, frameDiameter, innerDiameter,
                    numSlots, slotThickness, point, direction);
                retVal.AddRange(starObj.Create3DElements());

                // A round port exists only for a ROUND profile, and only then is the cylindrical
                // neck added.
                if (this.mainPort_round != null)
                {
                    direction = DVector3d.FromXYZ(1, 0, 0);
                    point = DPoint3d.Zero;
                    Cylinder cylinder = 
                        new Cylinder(connectionDiameter, connectionDiameter, connectionLength,
                        DVector3d.Zero, point, direction, 0);
                    retVal.AddRange(cylinder.Create3DElements());
                }
            }
            catch (Exception)
            { }

            if (retVal != null)
            {
                // Marks every element produced here as solid graphics.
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

            // The centerline runs along +X from the port for the grille length only; it does not
            // include connectionLength.
            DPoint3d point = _ports[0].Location;
            point.X += length;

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
            // A new list is created on each call, so elements from an earlier call are not kept.
            this._elements = new List<ElementHolder>();

            try
            {
                // Setup has to come first because every size and port used below is set there.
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
        /// The base setup runs first, then the defaults; the port branch below reads
        /// connectionProfile, which is only set by setFittingDefaults.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            setFittingDefaults();

            if (connectionProfile.Equals("RECTANGULAR"))
            {
                mainPort_round = null;
                // Reuses the existing rectangular port with ID 1 if the list has one, and
                // otherwise creates a new rectangular port.
                this.mainPort_rect = BMEndPrepHelper.GetPortByID(this._ports, 1) as RectangularGasPort ?? new RectangularGasPort();
            }
            else if(connectionProfile.Equals("ROUND"))
            {
                this.mainPort_round = new RoundGasPort();
                this.mainPort_rect = null;
            }

            // If the profile is neither RECTANGULAR nor ROUND, both port fields keep their values
            // from the previous pass.
            if (this.mainPort_rect != null)
            {
                this.mainPort_rect.ID = 1;
                this.mainPort_rect.Name = "MAIN_PORT";
                this.mainPort_rect.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort_rect.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort_rect.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort_rect.Width = mainWidth;
                this.mainPort_rect.Height = mainHeight;

                // Slot 0 is replaced in place, which also overwrites a round port left there by an
                // earlier ROUND pass.
                _ports[0] = this.mainPort_rect;
                this.mainPort_round = null;
            }
            else if (this.mainPort_round != null)
            {
                this.mainPort_round.ID = 1;
                this.mainPort_round.Name = "MAIN_PORT";
                this.mainPort_round.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort_round.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort_round.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort_round.Diameter = connectionDiameter;

                // The list is cleared so that the round port becomes the only port, with ID 1.
                this._ports.Clear();
                this._ports.Add(this.mainPort_round);
                this.mainPort_rect = null;
            }

            // One port placement point is rebuilt for each current port, so placement always
            // matches the active port type.
            this._placementPoints.Clear();
            PlacementPoint pt;
            foreach (GasPort port in this._ports)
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
