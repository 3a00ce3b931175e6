/*
 * Models a box-shaped chiller with four connection ports and a control box, turning stored
 * properties into port positions, directions and placement points. The constructor creates the
 * ports with IDs 1 to 4 and puts them in the inherited _fluidPorts list. Setup then calls
 * PopulatePorts, reads and corrects dimensions and offsets through setFittingDefaults, fetches
 * each port from the list by ID, and sets its direction, location, orientation and diameter.
 * Offset corrections from ValidateProperties and validateBoxProperties are written back to
 * properties only when those helpers return true. The body spans X from 0 to length, Y from 0 to
 * width and Z from 0 to height, and port locations and placement points are computed in that
 * frame.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Public fields hold working values that setFittingDefaults reads from properties and
    /// corrects; Setup and the geometry helpers read these fields, so they must be filled before
    /// ports are placed.
    /// </summary>
    public class HvacChiller: HVACBaseEquipment
    {
        #region Variables

        /// <summary>
        /// Body size along X; together with width (Y) and height (Z) it bounds the offset checks
        /// and fixes the port locations.
        /// </summary>
        public double length;
        public double height;
        /// <summary>
        /// Holds half the WIDTH property when chillerType is WATERCOOLED, because
        /// setFittingDefaults halves it after reading; the stored WIDTH property keeps the full
        /// value, while ports, limits and the survey point use the halved one.
        /// </summary>
        public double width;

        /// <summary>
        /// Compared exactly against WATERCOOLED in setFittingDefaults and validateBoxProperties; it
        /// is not assigned in this class and must be non-null before Setup runs, since Equals is
        /// called on it.
        /// </summary>
        public string chillerType;

        /// <summary>
        /// Each connection group holds a side name (upper-cased on read), a diameter, two offsets
        /// measured on that face, and a stub length that GetConnectLocation adds outward from the
        /// face.
        /// </summary>
        public string chilledInConnectSide;
        public double chilledInDia;
        public double chilledInBottomOffset;
        public double chilledInSideOffset;
        public double chilledInLength;

        public string chilledOutConnectSide;
        public double chilledOutDia;
        public double chilledOutBottomOffset;
        public double chilledOutSideOffset;
        public double chilledOutLength;

        public string drainConnectSide;
        public double drainDia;
        public double drainBottomOffset;
        public double drainSideOffset;
        public double drainConnectLength;

        public string eleConnectSide;
        public double eleDia;
        public double eleBottomOffset;
        public double eleSideOffset;
        public double eleConnectLength;

        /// <summary>
        /// Control box side, size and offsets; validateBoxProperties keeps them within limits that
        /// depend on the side and on chillerType. The side is compared as read, without
        /// upper-casing.
        /// </summary>
        public string ctrlConnectionSide;
        public double ctrlWidth;
        public double ctrlHeight;
        public double ctrlLength;
        public double ctrlTopOffset;
        public double ctrlSideOffset;

        ///
        ///Geometric Slot Info
        ///
        private RoundGasPort elePort = null;
        ///
        ///Hydraulic Port Info
        ///
        private FluidPort chillInPort = null;
        private FluidPort chillOutPort = null;
        private FluidPort drainPort = null;

        #endregion
        #region API

        /// <summary>
        /// Creates the four ports with fixed IDs 1 to 4, which Setup later uses to look them up
        /// again; the electric port is a RoundGasPort with a plain end of zero length and size.
        /// </summary>
        public HvacChiller()
        {
            chillInPort = new FluidPort();
            chillInPort.ID = 1;
            chillInPort.Name = "CHILLED_WATER_IN_PORT";

            chillOutPort = new FluidPort();
            chillOutPort.ID = 2;
            chillOutPort.Name = "CHILLED_WATER_OUT_PORT";

            drainPort = new FluidPort();
            drainPort.ID = 3;
            drainPort.Name = "DRAIN_OUTLET_PORT";

            elePort = new RoundGasPort();
            elePort.ID = 4;
            elePort.Name = "ELECTRIC_SUPPLY_PORT";
            elePort.EndPreparation = "HVAC_PLAIN_END";
            elePort.EndPreparationLength = 0;
            elePort.EndPreparationSize = 0;
            elePort.isFixedEndprep = true;

            // All four ports, including the RoundGasPort, go into the same _fluidPorts list that
            // Setup searches by ID.
            _fluidPorts.Add(chillInPort);
            _fluidPorts.Add(chillOutPort);
            _fluidPorts.Add(drainPort);
            _fluidPorts.Add(elePort);
        }

        
        /// <summary>
        /// Body dimensions are read and clamped first because width, height and length are the
        /// limits every later offset and control box check uses; each connection group is then
        /// read, validated and written back in turn, and the control box last.
        /// </summary>
        private void setFittingDefaults()
        {
            try
            {
                this.width = GetPropertyAsDouble("WIDTH", true);
                this.height = GetPropertyAsDouble("HEIGHT", true);
                this.length = GetPropertyAsDouble("LENGTH", true);
                // Raises any dimension below the converted minimum of 10 and writes it back,
                // before any offset is checked against these dimensions.
                validateBodyLowValues(HvacUtil.ConvertValue(10));

                // The halving changes only the working field, so the WIDTH property keeps its full
                // value; e.g. WIDTH 40 gives width 20 for all later checks and locations.
                if (chillerType.Equals("WATERCOOLED"))
                {
                    this.width = this.width / 2;
                }
                this.chilledInConnectSide = GetPropertyAsString("CHILLED_WATER_IN_CONNECTION_SIDE", true);
                // Upper-casing lets a value such as "left" match the exact upper-case comparisons
                // in ValidateProperties, GetConnectDirection and GetConnectLocation.
                this.chilledInConnectSide = this.chilledInConnectSide.ToUpper();
                this.chilledInDia = GetPropertyAsDouble("CHILLED_WATER_IN_DIAMETER", true);
                this.chilledInBottomOffset = GetPropertyAsDouble("CHILLED_WATER_IN_BOTTOM_OFFSET", true);
                this.chilledInSideOffset = GetPropertyAsDouble("CHILLED_WATER_IN_SIDE_OFFSET", true);
                // The stub length is a fixed converted 4, not a property; GetConnectLocation moves
                // the port this far outward from the face.
                this.chilledInLength = HvacUtil.ConvertValue(4);
                // Offsets are passed by ref so corrections land in the fields at once; the
                // properties are updated only when the method returns true.
                if (ValidateProperties(ref chilledInSideOffset, ref chilledInBottomOffset, chilledInDia, chilledInConnectSide, "CHILLER"))
                {
                    this.SetPropertyAsDouble("CHILLED_WATER_IN_SIDE_OFFSET", this.chilledInSideOffset, true);
                    this.SetPropertyAsDouble("CHILLED_WATER_IN_BOTTOM_OFFSET", this.chilledInBottomOffset, true);
                    this.SetPropertyAsDouble("CHILLED_WATER_IN_DIAMETER", this.chilledInDia, true);
                }

                this.chilledOutConnectSide = GetPropertyAsString("CHILLED_WATER_OUT_CONNECTION_SIDE", true);
                this.chilledOutConnectSide = this.chilledOutConnectSide.ToUpper();
                this.chilledOutDia = GetPropertyAsDouble("CHILLED_WATER_OUT_DIAMETER", true);
                this.chilledOutBottomOffset = GetPropertyAsDouble("CHILLED_WATER_OUT_BOTTOM_OFFSET", true);
                this.chilledOutSideOffset = GetPropertyAsDouble("CHILLED_WATER_OUT_SIDE_OFFSET", true);
                this.chilledOutLength = HvacUtil.ConvertValue(4);
                if (ValidateProperties(ref chilledOutSideOffset, ref chilledOutBottomOffset, chilledOutDia, chilledOutConnectSide, "CHILLER"))
                {
                    this.SetPropertyAsDouble("CHILLED_WATER_OUT_SIDE_OFFSET", this.chilledOutSideOffset, true);
                    this.SetPropertyAsDouble("CHILLED_WATER_OUT_BOTTOM_OFFSET", this.chilledOutBottomOffset, true);
                    this.SetPropertyAsDouble("CHILLED_WATER_OUT_DIAMETER", this.chilledOutDia, true);
                }

                this.drainConnectSide = GetPropertyAsString("DRAIN_CONNECTION_SIDE", true);
                this.drainConnectSide = this.drainConnectSide.ToUpper();
                this.drainDia = GetPropertyAsDouble("DRAIN_DIAMETER", true);
                this.drainBottomOffset = GetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", true);
                this.drainSideOffset = GetPropertyAsDouble("DRAIN_SIDE_OFFSET", true);
                this.drainConnectLength = HvacUtil.ConvertValue(4);
                // The drain and electric groups follow the same read, upper-case, validate and
                // write-back sequence as the chilled water groups.
                if (ValidateProperties(ref drainSideOffset, ref drainBottomOffset, drainDia, drainConnectSide, "DRAIN"))
                {
                    this.SetPropertyAsDouble("DRAIN_SIDE_OFFSET", this.drainSideOffset, true);
                    this.SetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", this.drainBottomOffset, true);
                    this.SetPropertyAsDouble("DRAIN_DIAMETER", this.drainDia, true);
                }

                this.eleConnectSide = GetPropertyAsString("ELECTRIC_SUPPLY_CONNECTION_SIDE", true);
                this.eleConnectSide = this.eleConnectSide.ToUpper();
                this.eleDia = GetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", true);
                this.eleBottomOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", true);
                this.eleSideOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", true);
                this.eleConnectLength = HvacUtil.ConvertValue(4);
                if (ValidateProperties(ref eleSideOffset, ref eleBottomOffset, eleDia, eleConnectSide, "ELECTRIC"))
                {
                    this.SetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", this.eleSideOffset, true);
                    this.SetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", this.eleBottomOffset, true);
                    this.SetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", this.eleDia, true);
                }

                this.ctrlConnectionSide = GetPropertyAsString("CONTROL_CONNECTION_SIDE", true);
                this.ctrlWidth = GetPropertyAsDouble("CONTROL_WIDTH", true);
                this.ctrlHeight = GetPropertyAsDouble("CONTROL_HEIGHT", true);
                this.ctrlLength = GetPropertyAsDouble("CONTROL_LENGTH", true);
                // A missing or non-positive control length defaults to one eighth of the body
                // length, e.g. length 80 gives 10, and is then capped at the full length; each
                // change is written back immediately.
                if (ctrlLength <= 0)
                {
                    this.ctrlLength = this.length * 0.125;
                    this.SetPropertyAsDouble("CONTROL_LENGTH", this.ctrlLength, true);
                }
                if (ctrlLength > this.length)
                {
                    this.ctrlLength = this.length;
                    this.SetPropertyAsDouble("CONTROL_LENGTH", this.ctrlLength, true);
                }
                this.ctrlTopOffset = GetPropertyAsDouble("CONTROL_TOP_OFFSET", true);
                this.ctrlSideOffset = GetPropertyAsDouble("CONTROL_SIDE_OFFSET", true);
                // ctrlLength takes no part in this check; width, height and both offsets are
                // written back together when any of them changed.
                if (validateBoxProperties(ref ctrlSideOffset, ref ctrlTopOffset, ref ctrlWidth, ref ctrlHeight, ctrlConnectionSide))
                {
                    this.SetPropertyAsDouble("CONTROL_WIDTH", this.ctrlWidth, true);
                    this.SetPropertyAsDouble("CONTROL_HEIGHT", this.ctrlHeight, true);
                    this.SetPropertyAsDouble("CONTROL_SIDE_OFFSET", this.ctrlSideOffset, true);
                    this.SetPropertyAsDouble("CONTROL_TOP_OFFSET", this.ctrlTopOffset, true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
       
        /// <summary>
        /// Function to Get ConnectLocation to be passed to PlacementPoints,ConnectionPoints and Ports.
        /// </summary>
        public virtual DPoint3d GetConnectLocation(string side, double connectLength, double sideOffset, double bottomOffset, string connectName, bool isPortLocation)
        {
            // Starts at the origin, which is what an unrecognised side returns. With
            // isPortLocation true the face point is pushed outward by connectLength along the same
            // axis that GetConnectDirection returns for that side.
            DPoint3d connectLocation = DPoint3d.Zero;
            if (side.Equals("LEFT")) // Port Orientation Left
            {
                // On the left face (X = 0) the side offset is measured from the back edge, so y =
                // width - sideOffset; e.g. width 40, sideOffset 10, bottomOffset 5 and
                // connectLength 4 give a port at (-4, 30, 5).
                connectLocation = DPoint3d.FromXYZ(0, this.width - sideOffset, bottomOffset);
                if (isPortLocation)
                {
                    connectLocation.X = connectLocation.X - connectLength;//To the left of Zero X-Offset
                }
            }
            else if (side.Equals("RIGHT"))// Port Orientation Right
            {
                // On the right face the side offset is measured from the front edge (Y = 0); e.g.
                // length 100, sideOffset 10, bottomOffset 5 and connectLength 4 give a port at
                // (104, 10, 5).
                connectLocation = DPoint3d.FromXYZ(length, sideOffset, bottomOffset);
                if (isPortLocation)
                {
                    connectLocation.X = connectLocation.X + connectLength;//To the right of x-offset
                }
            }
            else if (side.Equals("TOP"))// Port Orientation Top
            {
                // On the top face the side offset runs along X and the bottom offset along Y, with
                // the port raised above Z = height.
                connectLocation = DPoint3d.FromXYZ(sideOffset, bottomOffset, height);
                if (isPortLocation)
                {
                    connectLocation.Z = connectLocation.Z + connectLength;
                }
            }
            else if (side.Equals("BACK"))// Port Orientation Back
            {
                // Back face offsets run from the right end, so x = length - sideOffset; a
                // sideOffset of 10 on a length of 100 gives x = 90, and the port moves toward
                // positive Y.
                connectLocation = DPoint3d.FromXYZ(this.length - sideOffset, this.width, bottomOffset);
                if (isPortLocation)
                {
                    connectLocation.Y = connectLocation.Y + connectLength;
                }
            }
            else if (side.Equals("FRONT"))// Port Orientation Front
            {
                // Front face offsets run from the left end at Y = 0, and the port moves toward
                // negative Y.
                connectLocation = DPoint3d.FromXYZ(sideOffset, 0, bottomOffset);
                if (isPortLocation)
                {
                    connectLocation.Y = connectLocation.Y - connectLength;
                }
            }            
            return connectLocation;
        }

        /// <summary>
        /// Function that returns the Connect Direction.
        /// </summary>
        public DVector3d GetConnectDirection(string side)
        {
            // Returns the outward unit normal of the named face; an unrecognised side leaves the
            // zero vector. Comparisons are exact, so the side must already be upper-case.
            DVector3d direction = DVector3d.Zero;
            if (side.Equals("LEFT")) // Port Orientation Left
                direction = DVector3d.FromXYZ(-1, 0, 0);
            else if (side.Equals("RIGHT"))// Port Orientation Right
                direction = DVector3d.FromXYZ(1, 0, 0);
            else if (side.Equals("TOP"))// Port Orientation Top
                direction = DVector3d.FromXYZ(0, 0, 1);
            else if (side.Equals("BACK"))// Port Orientation Back
                direction = DVector3d.FromXYZ(0, 1, 0);
            else if (side.Equals("FRONT"))// Port Orientation Front
                direction = DVector3d.FromXYZ(0, -1, 0);
            return direction;
        }

        /// <summary>
        /// Function to Validate the Offset Values for fittings and Correct it. (The offsets should be within the chiller boundaries)
        /// </summary>
        public virtual bool ValidateProperties(ref double sideOffset, ref double bottomOffset, double diameter, string connectSide, string connectName)
        {
            // isCorrected is set only in the TOP, BACK and FRONT branch; an unknown side changes
            // nothing and returns false.
            bool isCorrected = false;
            if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
            {
                // On LEFT and RIGHT faces the side offset runs along width; an offset at or past
                // the width resets to the radius plus a small converted margin, e.g. diameter 8
                // gives 4 plus the margin.
                if (sideOffset >= width)
                {
                    sideOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                }
                else
                {
                    double diff = width - sideOffset + (diameter / 2);
                    if (diff < 0)
                    {
                        sideOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                    }
                }
                // The bottom offset runs along height, with the same reset to just over the radius
                // when it reaches or passes the height.
                if (bottomOffset >= height)
                {
                    bottomOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                }
                else
                {
                    double diff = height - bottomOffset + (diameter / 2);
                    if (diff < 0)
                    {
                        bottomOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                    }
                }
            }
            else if (connectSide.Equals("TOP") || connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
            {
                // On TOP, BACK and FRONT the side offset runs along length; an offset at or beyond
                // it becomes the length minus the radius plus a small margin, e.g. length 100 and
                // diameter 10 give about 95.
                if (sideOffset >= this.length)
                {
                    sideOffset = this.length - diameter / 2 + HvacUtil.ConvertValue(0.001);
                    isCorrected = true;
                }
                else
                {
                    double diff = this.length - sideOffset + diameter / 2;
                    if (diff < 0)
                    {
                        sideOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                        isCorrected = true;
                    }
                    // Keeps the whole circle within 0 to length, with both bounds taken from the
                    // offset before either correction; e.g. length 100, diameter 10 and sideOffset
                    // 97 give plusOffset 102, so the offset moves to about 95, while sideOffset 3
                    // gives minusOffset -2 and moves to 5 plus the margin.
                    double plusOffset = sideOffset + diameter / 2;
                    double minusOffset = sideOffset - diameter / 2;
                    if (plusOffset > this.length)
                    {
                        sideOffset = this.length - diameter / 2 - HvacUtil.ConvertValue(0.001);
                        isCorrected = true;
                    }
                    if (minusOffset < 0)
                    {
                        sideOffset = diameter / 2 + HvacUtil.ConvertValue(0.001);
                        isCorrected = true;
                    }
                }
                // The second offset runs along width on the top face and along height on the back
                // and front faces.
                double diffLimit = this.width;
                if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                {
                    diffLimit = this.height;
                }
                // Same clamp as the side offset, but against diffLimit; e.g. BACK with height 50,
                // diameter 8 and bottomOffset 2 gives minusOffset -2, so the offset resets to 4
                // plus the margin.
                if (bottomOffset >= diffLimit)
                {
                    bottomOffset = diffLimit - diameter / 2 - HvacUtil.ConvertValue(0.001);
                    isCorrected = true;
                }
                else
                {
                    double plusOffset = bottomOffset + diameter / 2;
                    double minusOffset = bottomOffset - diameter / 2;
                    if (plusOffset > diffLimit)
                    {
                        bottomOffset = diffLimit - diameter / 2 - HvacUtil.ConvertValue(0.001);
                        isCorrected = true;
                    }
                    if (minusOffset < 0)
                    {
                        bottomOffset = diameter / 2 + HvacUtil.ConvertValue(0.001); ;
                        isCorrected = true;
                    }
                }
            }
            return isCorrected;
        }

        /// <summary>
        /// Function to Get the Control Box Phase
        /// </summary>
        private double getControlBoxPhase(double dBoxHeight, double dBoxDepth)
        {
            // Takes three quarters of the box height, capped at the depth; e.g. height 8 and depth
            // 5 give 6, which is then capped to 5.
            double dPhase = dBoxHeight * 0.75;
            if (dPhase > dBoxDepth)
                dPhase = dBoxDepth;
            return dPhase;
        }
        #endregion
        /// <summary>
        /// Function to validate the Chiller dimensions.
        /// </summary>
        /// <param name="dLowValue"> Minimum allowed Chiller dimension</param>
        private void validateBodyLowValues(double dLowValue)
        {
            // Each dimension is raised on its own to dLowValue and written back to its property;
            // values at or above it are left alone, e.g. width 6 against a minimum of 10 becomes
            // 10.
            if (this.width < dLowValue)
            {
                this.width = dLowValue;
                SetPropertyAsDouble("WIDTH", width, true);
            }
            if (this.height < dLowValue)
            {
                this.height = dLowValue;
                SetPropertyAsDouble("HEIGHT", height, true);
            }
            if (this.length < dLowValue)
            {
                this.length = dLowValue;
                SetPropertyAsDouble("LENGTH", length, true);
            }
        }
        /// <summary>
        /// Function to validate the Control box dimensions.
        /// All Values should be within the bodydimensions of chiller.
        /// </summary>
        /// <returns>isCorrected - true</returns>
        private bool validateBoxProperties(ref double sideOffset, ref double topOffset, ref double boxWidth, ref double boxHeight, string connectSide)
        {
            // Negative offsets are clamped to zero before any side-specific check, so this also
            // happens for an unrecognised side.
            bool isCorrected = false;
            if (sideOffset < 0)
            {
                sideOffset = 0;
                isCorrected = true;
            }
            if (topOffset < 0)
            {
                topOffset = 0;
                isCorrected = true;
            }
            // Water-cooled limits scale the face dimensions by fixed factors and can exceed them,
            // while the other branch keeps the box within the face; the width used here is already
            // halved.
            if (this.chillerType.Equals("WATERCOOLED"))
            {

                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    // A non-positive size defaults to one eighth of the face dimension before the
                    // cap, e.g. width 20 gives a box width of 2.5.
                    if (boxWidth <= 0)
                    {
                        boxWidth = this.width * 0.125;
                        isCorrected = true;
                    }
                    if (boxWidth > this.width)
                    {
                        boxWidth = this.width;
                        isCorrected = true;
                    }
                    if (boxHeight <= 0)
                    {
                        boxHeight = this.height * 0.125;
                        isCorrected = true;
                    }
                    if (boxHeight > this.height)
                    {
                        boxHeight = this.height;
                        isCorrected = true;
                    }
                    // This works out to 2.5 times width minus boxWidth; e.g. width 20 (WIDTH 40
                    // halved) and boxWidth 5 give a limit of 45.
                    double widthlimit = ((this.width / 2) + ((this.width / 2) * 0.25)) * 4 - boxWidth;
                    if (sideOffset > (widthlimit))
                    {
                        sideOffset = widthlimit;
                        isCorrected = true;
                    }
                    // 1.4 times height minus boxHeight; e.g. height 50 and boxHeight 10 give 60,
                    // before the side-dependent extra.
                    double heightlimit = (this.height) + ((this.height) * 0.4) - boxHeight;

                    // topbase is 1.25 times width; on LEFT an offset beyond it, and on RIGHT an
                    // offset below it, raises the top limit by a converted 12.
                    double topbase = (this.width) * 1.25;
                    if (connectSide.Equals("LEFT"))
                    {
                        if (sideOffset > topbase)
                        {
                            heightlimit += HvacUtil.ConvertValue(12);
                        }
                    }
                    if (connectSide.Equals("RIGHT"))
                    {
                        if (sideOffset < topbase)
                        {
                            heightlimit += HvacUtil.ConvertValue(12);
                        }
                    }
                    if (topOffset > heightlimit)
                    {
                        topOffset = heightlimit;
                        isCorrected = true;
                    }
                }
                else if (connectSide.Equals("TOP") || connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                {
                    if (boxWidth <= 0)
                    {
                        boxWidth = this.length * 0.125;
                        isCorrected = true;
                    }
                    if (boxWidth > this.length)
                    {
                        boxWidth = this.length;
                        isCorrected = true;
                    }
                    // The box height limit is width on the top face and height on the back and
                    // front faces, matching the axes used in ValidateProperties.
                    double boxlimit = this.width;
                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                    {
                        boxlimit = this.height;
                    }
                    if (boxHeight <= 0)
                    {
                        boxHeight = boxlimit * 0.125;
                        isCorrected = true;
                    }
                    if (boxHeight > boxlimit)
                    {
                        boxHeight = boxlimit;
                        isCorrected = true;
                    }
                    // Keeps the far edge of the box within the length; e.g. length 100 and
                    // boxWidth 12.5 cap the offset at 87.5.
                    if (sideOffset > (this.length - boxWidth))
                    {
                        sideOffset = this.length - boxWidth;
                        isCorrected = true;
                    }
                    if (sideOffset < 0)
                    {
                        sideOffset = 0;
                        isCorrected = true;
                    }

                    // 1.4 times the face limit minus 1.25 times boxHeight; e.g. height 50 and
                    // boxHeight 8 give 70 - 10 = 60, plus a converted 12 on the front face.
                    double heightlimit = (boxlimit) + ((boxlimit) * 0.4) - boxHeight - (boxHeight * 0.25);
                    if (connectSide.Equals("FRONT"))
                    {
                        heightlimit += HvacUtil.ConvertValue(12);
                    }
                    if (topOffset > heightlimit)
                    {
                        topOffset = heightlimit;
                        isCorrected = true;
                    }
                    if (topOffset < 0)
                    {
                        topOffset = 0;
                        isCorrected = true;
                    }
                }
            }
            else
            {
                // Boxes here must fit within the face: the offset is capped so that offset plus
                // box size stays within the face dimension, e.g. width 40 and boxWidth 5 cap
                // sideOffset at 35.
                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    if (boxWidth <= 0)
                    {
                        boxWidth = this.width * 0.125;
                        isCorrected = true;
                    }
                    if (boxWidth >= this.width)
                    {
                        boxWidth = this.width;
                        isCorrected = true;
                    }
                    if (boxHeight <= 0)
                    {
                        boxHeight = this.height * 0.125;
                        isCorrected = true;
                    }
                    if (boxHeight > this.height)
                    {
                        boxHeight = this.height;
                        isCorrected = true;
                    }
                    if (sideOffset > (this.width - boxWidth))
                    {
                        sideOffset = this.width - boxWidth;
                        isCorrected = true;
                    }
                    if (topOffset > (this.height - boxHeight))
                    {
                        topOffset = this.height - boxHeight;
                        isCorrected = true;
                    }
                }
                else if (connectSide.Equals("TOP") || connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                {
                    // Same fit rule, along length for the side offset and along width (top) or
                    // height (back, front) for the top offset.
                    if (boxWidth <= 0)
                    {
                        boxWidth = this.length * 0.125;
                        isCorrected = true;
                    }
                    if (boxWidth >= this.length)
                    {
                        boxWidth = this.length;
                        isCorrected = true;
                    }
                    double boxlimit = this.width;
                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                    {
                        boxlimit = this.height;
                    }
                    if (boxHeight <= 0)
                    {
                        boxHeight = boxlimit * 0.125;
                        isCorrected = true;
                    }
                    if (boxHeight > boxlimit)
                    {
                        boxHeight = boxlimit;
                        isCorrected = true;
                    }
                    if (sideOffset > (this.length - boxWidth))
                    {
                        sideOffset = this.length - boxWidth;
                        isCorrected = true;
                    }
                    if (topOffset > (boxlimit - boxHeight))
                    {
                        topOffset = boxlimit - boxHeight;
                        isCorrected = true;
                    }
                }
            }
            return isCorrected;
        }
        #region IBMComponent
        #region IGeometry

        public override List<ElementHolder> Create3DElements()
        {
            return null;
        }
        #endregion
        #region IConnection
        /// <summary>
        /// Order matters: PopulatePorts runs first, then setFittingDefaults fills the fields that
        /// locations and diameters depend on, and only then are the ports configured.
        /// </summary>
        public override void Setup()
        {
            PopulatePorts();

            // After the fields are set, the ports are fetched again from _fluidPorts by the IDs
            // given in the constructor, so the settings below go to the objects the list holds at
            // this point.
            setFittingDefaults();

            //-----------------db aware code-----------------
            chillInPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 1) as FluidPort;
            // An object of another type comes back as null from the as cast, and the first
            // assignment to that port would then throw.
            chillOutPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 2) as FluidPort;
            drainPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 3) as FluidPort;
            elePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 4) as RoundGasPort;

            ///
            ///CHILLED_WATER_IN_PORT  
            ///
            chillInPort.Direction = GetConnectDirection(chilledInConnectSide);
            // The port location uses isPortLocation true, so it sits connectLength outside the
            // face along the direction just set.
            chillInPort.Location = GetConnectLocation(chilledInConnectSide, chilledInLength, chilledInSideOffset, chilledInBottomOffset, "CHILLER", true);
            // Orientation is +Z for every port, whatever the side.
            chillInPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            chillInPort.Diameter = chilledInDia;
            ///
            ///CHILLED_WATER_OUT_PORT  
            ///
            chillOutPort.Direction = GetConnectDirection(chilledOutConnectSide);
            chillOutPort.Location = GetConnectLocation(chilledOutConnectSide, chilledOutLength, chilledOutSideOffset, chilledOutBottomOffset, "CHILLER", true);
            chillOutPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            chillOutPort.Diameter = chilledOutDia;
            //
            ///DRAIN_OUTLET_PORT
            ///
            drainPort.Direction = GetConnectDirection(drainConnectSide);
            drainPort.Location = GetConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset, "DRAIN", true);
            drainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            drainPort.Diameter = drainDia;
            ///
            ///ELECTRIC_SUPPLY_PORT
            ///
            elePort.Direction = GetConnectDirection(eleConnectSide);
            elePort.Location = GetConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, "ELECTRIC", true);
            elePort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            elePort.Diameter = eleDia;
            //----------------db aware code ends-------------

            //----------------------Placement and Survey points:--------------------
            _placementPoints.Clear();
            //BasePoint(0,0,0)
            DPoint3d basePoint = DPoint3d.FromXYZ(0, 0, 0);
            // _placementPoints was cleared just before, so the list ends with exactly these three
            // points in this order.
            PlacementPoint placementPt1 = new PlacementPoint(basePoint);
            placementPt1.IsPort = false;
            placementPt1.Name = Common.CommonLocalized.BASE_POINT;
            _placementPoints.Add(placementPt1);
            //SurveyPoint 
            DPoint3d surveyPoint = DPoint3d.FromXYZ(0, this.width / 2, this.height / 2);
            // The survey point lies on the left face at mid width and mid height using the working
            // width, which is halved for water-cooled chillers; e.g. width 20 and height 50 give
            // (0, 10, 25).
            PlacementPoint placementPt2 = new PlacementPoint(surveyPoint);
            placementPt2.IsPort = false;
            placementPt2.Name = Common.CommonLocalized.SURVEY_POINT;
            _placementPoints.Add(placementPt2);
            //RIGHT_POINT
            DPoint3d rightPoint = DPoint3d.FromXYZ(this.length, 0, 0);
            // The right point marks the corner at the far end of the length on the front bottom
            // edge, (length, 0, 0).
            PlacementPoint placementPt3 = new PlacementPoint(rightPoint);
            placementPt3.IsPort = false;
            placementPt3.Name = Common.CommonLocalized.RIGHT_POINT;
            _placementPoints.Add(placementPt3);
        }
        #endregion
        #endregion
    }
}
