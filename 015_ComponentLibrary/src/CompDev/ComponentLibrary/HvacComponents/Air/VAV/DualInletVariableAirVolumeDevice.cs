/*
 * Builds a parametric dual-inlet air terminal from its stored properties: it reads the dimensions,
 * clamps them into consistent ranges, places three ports and generates the 3D body. The
 * constructor creates the main, run and second inlet ports in that order, and Setup fetches them
 * back from _ports by that index after base.Setup. Setup then loads every dimension, calls
 * ValidateProperties, derives the inlet spacing and positions the ports. Create3DElements calls
 * Setup first and builds its geometry from the clamped fields and the port locations. It gathers a
 * body box, optional control boxes, optional coil pipe stubs and three duct transitions into one
 * element, then appends the end preps.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;
    using System.Collections.Generic;

    /// <summary>
    /// class DualInletVariableAirVolumeDevice
    /// </summary>
    public class DualInletVariableAirVolumeDevice : HvacComponent 
    {
        #region Define Fields

        private bool _initialized = false;

        /// <summary>
        /// Sizes loaded from the property object in Setup and clamped by ValidateProperties; the
        /// bodywidth, bodyheight and length limits bound most of the other values.
        /// </summary>
        private double maindiameter;
        private double inlet2diameter;
        private double runheight;
        private double runwidth;
        private double bodywidth;
        private double bodyheight;
        private double length;
        /// <summary>
        /// Derived in Setup after validation: inletoffset is the Y distance from the main port
        /// centre to the second inlet centre, and inletsidedistance is the gap between the main
        /// inlet's edge and its half of the body.
        /// </summary>
        private double inletoffset;
        private double inletsidedistance;

        private double controlwidth;
        private double controlheight;
        private double controllength;
        private double controlsideoffset;
        private double controltopoffset;

        /// <summary>
        /// Coil settings; coiltype and coilconnectionside are stored upper-cased so the string
        /// comparisons below match whatever case the property holds.
        /// </summary>
        private double coildiameter;
        private double coiloffset;
        private double coilconnectionoffset;
        private string coiltype;
        private string coilconnectionside;

        /// <summary>
        /// Gates drawing of the two control boxes in Create3DElements; Setup sets it to true before
        /// every validation pass.
        /// </summary>
        private bool m_controlUnit;//=if control unit exists
        protected RoundGasPort mainPort;
        protected RoundGasPort inlet2Port;
        protected RectangularGasPort runPort;

        #endregion Define Fields

        #region Setup

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DualInletVariableAirVolumeDevice"/> class.
        /// </summary>
        public DualInletVariableAirVolumeDevice() 
        {
            // Marks the component as air-side before any ports are attached.
            this._discipline = (ushort)BMdDiscipline.AirSide;

            // Each port gets a fixed ID and name, and the Add order below (main, run, inlet2) is
            // the index order Setup relies on when it reads _ports back.
            this.mainPort = new RoundGasPort();
            this.mainPort.ID = (int)CheckIOPortIDs.Main;
            this.mainPort.Name = PortName.MAIN_PORT.ToString();

            this.runPort = new RectangularGasPort();
            this.runPort.ID = (int)CheckIOPortIDs.Run;
            this.runPort.Name = PortName.RUN_PORT.ToString();

            this.inlet2Port = new RoundGasPort();
            this.inlet2Port.ID = (int)CheckIOPortIDs.Inlet2;
            this.inlet2Port.Name = PortName.INLET2_PORT.ToString();

            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
            this._ports.Add(this.inlet2Port);
        }
        /// <summary>
        /// Clamps every dimension into a range consistent with the others, and writes each changed
        /// value back to the property object under the same key so stored properties match the
        /// geometry. Body width, height and length are clamped first because most later limits are
        /// computed from them. Setup must fill the fields first, because this method only reads and
        /// corrects them.
        /// </summary>
        public void ValidateProperties()
        {
            // Floor for every size; the coil floors below are fractions of this value.
            double minvalue = HvacUtil.ConvertValue(1);
            if (bodywidth < minvalue)
            {
                bodywidth = minvalue;
                _bmECObject.SetDoubleValue("WIDTH", bodywidth);
            }
            if (bodyheight < minvalue)
            {
                bodyheight = minvalue;
                _bmECObject.SetDoubleValue("HEIGHT", bodyheight);
            }
            if (length < minvalue)
            {
                length = minvalue;
                _bmECObject.SetDoubleValue("LENGTH", length);
            }
            if (maindiameter < minvalue)
            {
                maindiameter = minvalue;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }

            // Each inlet occupies its own half of the body width, so its diameter is capped at
            // both the body height and half the body width. Example: width 20, height 12, diameter
            // 14 gives 12 after this check and then 10.
            if (maindiameter > bodyheight)
            {
                maindiameter = bodyheight;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }
            if (maindiameter > bodywidth * 0.5)
            {
                maindiameter = bodywidth * 0.5;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }

            if (inlet2diameter < minvalue)
            {
                inlet2diameter = minvalue;
                _bmECObject.SetDoubleValue("INLET2_DIAMETER", inlet2diameter);
            }

            // Same two caps as the main inlet, because the second inlet fills the other half of
            // the body.
            if (inlet2diameter > bodyheight)
            {
                inlet2diameter = bodyheight;
                _bmECObject.SetDoubleValue("INLET2_DIAMETER", inlet2diameter);
            }
            if (inlet2diameter > bodywidth / 2)
            {
                inlet2diameter = bodywidth / 2;
                _bmECObject.SetDoubleValue("INLET2_DIAMETER", inlet2diameter);
            }


            // The else-if skips the upper check once a value has been raised to the floor; this is
            // consistent because bodyheight and bodywidth were already raised to at least the same
            // floor.
            if (runheight < minvalue)
            {
                runheight = minvalue;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            else if (runheight > bodyheight)
            {
                runheight = bodyheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth < minvalue)
            {
                runwidth = minvalue;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            else if (runwidth > bodywidth)
            {
                runwidth = bodywidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            if (controlwidth < minvalue)
            {
                controlwidth = minvalue;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", controlwidth);
            }
            // The control box may be up to twice the body width across, but no taller than the
            // body and no longer than it.
            if (controlwidth > bodywidth*2)
            {
                controlwidth = bodywidth*2;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", controlwidth);
            }
            if (controlheight < minvalue)
            {
                controlheight = minvalue;
                _bmECObject.SetDoubleValue("CONTROL_HEIGHT", controlheight);
            }
            if (controlheight > bodyheight)
            {
                controlheight = bodyheight;
                _bmECObject.SetDoubleValue("CONTROL_HEIGHT", controlheight);
            }
            if (controllength < minvalue)
            {
                controllength = minvalue;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", controllength);
            }
            if (controllength > length)
            {
                controllength = length;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", controllength);
            }
            if (controlwidth < minvalue || controlheight < minvalue || controllength < minvalue)
            {
                m_controlUnit = false;
            }

            // Keeps the control box inside the body: it starts at controlsideoffset along the
            // length and hangs controltopoffset below the top. Example: length 30, control length
            // 10, side offset 25 clamps to 20.
            if (controlsideoffset < 0)
            {
                controlsideoffset = 0;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", controlsideoffset);
            }
            if (controlsideoffset > length - controllength)
            {
                controlsideoffset = length - controllength;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", controlsideoffset);
            }
            if (controltopoffset < 0)
            {
                controltopoffset = 0;
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", controltopoffset);
            }
            if (controltopoffset > bodyheight - controlheight)
            {
                controltopoffset = bodyheight - controlheight;
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", controltopoffset);
            }


            // Coil pipe diameter floor: a tenth of the size floor in general, and half of it for a
            // FLUID coil, which is the only type that draws pipes.
            if (coildiameter < minvalue * 0.1)
            {
                coildiameter = minvalue * 0.1;
                _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
            }
            if (coildiameter < minvalue * 0.5 && coiltype == "FLUID")
            {
                coildiameter = minvalue * 0.5;
                _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
            }

            // For top and bottom connections both pipes sit side by side across the width, so two
            // diameters must fit in the width and one in the length. If they do not, the diameter
            // becomes half of the smaller of the two. Example: width 10, length 30, diameter 6
            // gives 12 > 10, so the diameter becomes 5.
            if (coilconnectionside == "TOP" || coilconnectionside == "BOTTOM")
            {
                if (2 * coildiameter > bodywidth || coildiameter > length)
                {
                    if(length>bodywidth)
                    {
                        coildiameter = bodywidth / 2;
                    }
                    else
                    {
                        coildiameter = length / 2;
                    }
                    
                    _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
                }
            }
            // Same fitting rule for front and back connections, but the pipes sit side by side
            // across the height instead of the width.
            if (coilconnectionside == "FRONT" || coilconnectionside == "BACK")
            {
                if (2 * coildiameter > bodyheight||coildiameter>length)
                {
                    if (length > bodyheight)
                    {
                        coildiameter = bodyheight / 2;
                    }
                    else
                    {
                        coildiameter = length / 2;
                    }
                    _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
                }
            }
            // coiloffset is measured back from the run end (runPort x minus coiloffset), so the
            // pipe centre stays at least half a diameter from each end of the body.
            if (coiloffset < coildiameter/2)
            {
                coiloffset = coildiameter / 2;
                _bmECObject.SetDoubleValue("COIL_OFFSET", coiloffset);
            }
            if (coiloffset > length-coildiameter / 2)
            {
                coiloffset = length - coildiameter / 2;
                _bmECObject.SetDoubleValue("COIL_OFFSET", coiloffset);
            }
            // coilconnectionoffset is the centre-to-centre spacing of the two pipes, which are
            // placed at plus and minus half of it. At least one diameter keeps them apart, and at
            // most the face size minus one diameter keeps both edges on the face. Example: width
            // 10, diameter 2 allows spacing from 2 to 8.
            if (coilconnectionoffset < coildiameter)
            {
                coilconnectionoffset = coildiameter;
                _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
            }
            if (coilconnectionside == "TOP" || coilconnectionside == "BOTTOM")
            {
                if (coilconnectionoffset > bodywidth- coildiameter)
                {
                    coilconnectionoffset = bodywidth- coildiameter;
                    _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
                }
            }
            if (coilconnectionside == "FRONT" || coilconnectionside == "BACK")
            {
                if (coilconnectionoffset > bodyheight-coildiameter)
                {
                    coilconnectionoffset = bodyheight - coildiameter;
                    _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
                }
            }
        }
        /// <summary>
        /// Setup
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            // The ports are re-read from _ports after base.Setup. The as casts yield null on a
            // type mismatch, and the null checks below then skip placing that port. When the list
            // does not hold exactly three entries, runPort and inlet2Port keep their earlier
            // references.
            base.Setup();

            this.mainPort = this._ports[0] as RoundGasPort; //pick the selected sizes here for the available ports
            if(_ports.Count==3)
            {
                this.runPort = this._ports[1] as RectangularGasPort; 
                this.inlet2Port = this._ports[2] as RoundGasPort;
            }

            // Raw property values; nothing here is range-checked until ValidateProperties runs.
            this.maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.inlet2diameter = _bmECObject.GetDoubleValue("INLET2_DIAMETER");
            this.runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            this.runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            this.bodywidth = _bmECObject.GetDoubleValue("WIDTH");
            this.bodyheight = _bmECObject.GetDoubleValue("HEIGHT");
            this.length = _bmECObject.GetDoubleValue("LENGTH");

            this.controlwidth = _bmECObject.GetDoubleValue("CONTROL_WIDTH");
            this.controlheight= _bmECObject.GetDoubleValue("CONTROL_HEIGHT");
            this.controllength= _bmECObject.GetDoubleValue("CONTROL_LENGTH");
            this.controlsideoffset = _bmECObject.GetDoubleValue("CONTROL_SIDE_OFFSET");
            this.controltopoffset = _bmECObject.GetDoubleValue("CONTROL_TOP_OFFSET");

            this.coildiameter = _bmECObject.GetDoubleValue("COIL_OD");
            this.coiloffset = _bmECObject.GetDoubleValue("COIL_OFFSET");
            this.coilconnectionoffset = _bmECObject.GetDoubleValue("COIL_CONNECTION_OFFSET");
            // Upper-cased so that "fluid" or "Top" still match the comparisons in
            // ValidateProperties and Create3DElements.
            this.coiltype = GetPropertyAsString("COIL_TYPE", false);
            this.coiltype = this.coiltype.ToUpper();
            this.coilconnectionside = GetPropertyAsString("COIL_CONNECTION_SIDE", false);
            this.coilconnectionside = this.coilconnectionside.ToUpper();

            // Reset on every Setup so an earlier validation pass cannot leave the control unit
            // switched off.
            m_controlUnit = true;

            // This call must come before the offsets below, because they use the clamped diameters
            // and width.
            ValidateProperties();


            // Algebraically this reduces to bodywidth / 2, putting the second inlet at the centre
            // of the body's other half. Example: width 20, main 8, inlet2 6 gives 4 + 3 + 1 + 2 =
            // 10.
            this.inletoffset = this.maindiameter / 2 + this.inlet2diameter / 2 + (this.bodywidth / 2 - this.maindiameter)/ 2 + (this.bodywidth / 2 - this.inlet2diameter) / 2;
            // This reduces to (bodywidth / 2 - maindiameter) / 2, which centres the main inlet in
            // its half. With the same numbers, (10 - 8) / 2 = 1.
            inletsidedistance = (this.inletoffset-this.maindiameter)/2;

            // All ports share +Z as their orientation; only their directions differ, with inlets
            // facing -X and the run facing +X.
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);

            //create the placement point collection and add ports as placement points
            this._placementPoints.Clear();
            PlacementPoint pp = null;
            if (this.mainPort != null)
            {
                // The main port defines the origin, so every other location is relative to its
                // centre.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = orientation;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);//direction of airflow
                this.mainPort.Diameter = maindiameter;
                pp = new PlacementPoint(this.mainPort);
                pp.IsPort = true;
                this._placementPoints.Add(pp);
            }
            if (this.runPort != null)
            {
                // mainoffset reduces to -bodywidth / 4, the body's -Y side, and runoffset to
                // +bodywidth / 4, the body's centreline. Example: width 20 gives -5 and 5, and the
                // run port sits at (length, 5, 0).
                double mainoffset = -this.maindiameter / 2-inletsidedistance;
                double runoffset = mainoffset + bodywidth/2;
                this.runPort.Location = DPoint3d.FromXYZ(this.length,runoffset, 0);
                runPort.Orientation = orientation;
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                this.runPort.Width = runwidth;
                this.runPort.Height = runheight;
                pp = new PlacementPoint(this.runPort);
                pp.IsPort = true;
                this._placementPoints.Add(pp);
            }
            if (this.inlet2Port != null)
            {
                // The second inlet sits inletoffset (bodywidth / 2) along +Y from the main port,
                // which makes this placement depend on mainPort being set. Example: width 20 gives
                // y = 10.
                this.inlet2Port.Location = DPoint3d.FromXYZ(0, this.mainPort.Location.y + this.inletoffset, 0);
                inlet2Port.Orientation = orientation;
                inlet2Port.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.inlet2Port.Diameter = inlet2diameter;
                pp = new PlacementPoint(this.inlet2Port);
                pp.IsPort = true;
                this._placementPoints.Add(pp);
            }
        }

        #endregion Setup

        #region Create 3D Elements

        /// <summary>
        /// This method is the main Element creational method.
        /// </summary>
        /// <returns> Element array </returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            List<ElementHolder> projpoints = new List<ElementHolder>();

            BMGatheredElement gatherHelper = _app.CreateGatheredElement();

            // Setup is re-run so the geometry reflects the current properties, clamped values and
            // port positions.
            Setup();
            
            List<DPoint3d> corners = new List<DPoint3d>();
            // Same derivation as in Setup, so the body spans Y from -bodywidth/4 to 3*bodywidth/4.
            // Example: width 20 spans -5 to 15.
            double mainoffset = -this.maindiameter / 2 - inletsidedistance;
            double runoffset = mainoffset + bodywidth / 2;
            // A rectangle in the XZ plane on the body's -Y side, covering the full length and
            // height about Z = 0.
            corners.Add(DPoint3d.FromXYZ(0, mainoffset, this.bodyheight / 2));
            corners.Add(DPoint3d.FromXYZ(this.length, mainoffset, this.bodyheight / 2));
            corners.Add(DPoint3d.FromXYZ(this.length, mainoffset, -this.bodyheight / 2));
            corners.Add(DPoint3d.FromXYZ(0, mainoffset, -this.bodyheight / 2));
            projpoints.Add(this._app.CreateLineElement(corners[0], corners[1]));
            projpoints.Add(this._app.CreateLineElement(corners[1], corners[2]));
            projpoints.Add(this._app.CreateLineElement(corners[2], corners[3]));
            projpoints.Add(this._app.CreateLineElement(corners[3], corners[0]));

            // The four lines form one closed profile.
            ElementHolder curveElement = this._app.CreateComplexShapeElement(projpoints.ToArray(), 0);

            DPoint3d[] faceTarget;
            faceTarget = new DPoint3d[2];
            // The main and run port locations are passed as the face targets for the face removal
            // this call performs.
            faceTarget[0] = mainPort.Location;
            faceTarget[1] = runPort.Location;

            gatherHelper.Cursor.Initialize();
            // Projecting the profile by bodywidth along +Y sweeps it across the whole body width
            // to form the box.
            gatherHelper.AddProjectedSurfaceWithFaceRemoval(curveElement,
                                                                faceTarget,                                                           
                                                                BMdGraphicsType.Physical,
                                                                BMdComponentType.Shell, 
                                                                this.bodywidth,
                                                                DPoint3d.FromXYZ(0, 1, 0));

            // Two control boxes of equal size, one on each side face. The first profile is placed
            // controlwidth outside the -Y face and projected back to end flush against it, while
            // the second starts on the +Y face and projects outward. Both run from
            // controlsideoffset along X and hang from bodyheight/2 - controltopoffset down by
            // controlheight. Example: height 12, top offset 1, control height 4 spans Z from 5
            // down to 1.
            if (m_controlUnit)
            {
                corners.Clear();
                projpoints.Clear();

                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset,
                    mainoffset-controlwidth,
                    this.bodyheight / 2 - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset+controllength,
                    mainoffset - controlwidth,
                    this.bodyheight / 2 - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset + controllength,
                    mainoffset - controlwidth,
                    this.bodyheight / 2 - this.controlheight - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset,
                    mainoffset - controlwidth,
                    this.bodyheight / 2 - this.controlheight - this.controltopoffset));
                projpoints.Add(this._app.CreateLineElement(corners[0], corners[1]));
                projpoints.Add(this._app.CreateLineElement(corners[1], corners[2]));
                projpoints.Add(this._app.CreateLineElement(corners[2], corners[3]));
                projpoints.Add(this._app.CreateLineElement(corners[3], corners[0]));

                curveElement = this._app.CreateComplexShapeElement(projpoints.ToArray(), 0);

                // The cursor is initialized before each addition so the location and rotation set
                // for one piece do not carry into the next.
                gatherHelper.Cursor.Initialize();
                gatherHelper.AddProjectedSurfaceWithFaceRemoval(curveElement,
                                                                    null,
                                                                    BMdGraphicsType.Physical,
                                                                    BMdComponentType.Shell,
                                                                    this.controlwidth,
                                                                    DPoint3d.FromXYZ(0, 1, 0));
                corners.Clear();
                projpoints.Clear();

                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset,
                    mainoffset + bodywidth,
                    this.bodyheight / 2 - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset + controllength,
                    mainoffset + bodywidth,
                    this.bodyheight / 2 - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset + controllength,
                    mainoffset + bodywidth,
                    this.bodyheight / 2 - this.controlheight - this.controltopoffset));
                corners.Add(DPoint3d.FromXYZ(
                    controlsideoffset,
                    mainoffset + bodywidth,
                    this.bodyheight / 2 - this.controlheight - this.controltopoffset));
                projpoints.Add(this._app.CreateLineElement(corners[0], corners[1]));
                projpoints.Add(this._app.CreateLineElement(corners[1], corners[2]));
                projpoints.Add(this._app.CreateLineElement(corners[2], corners[3]));
                projpoints.Add(this._app.CreateLineElement(corners[3], corners[0]));

                curveElement = this._app.CreateComplexShapeElement(projpoints.ToArray(), 0);

                gatherHelper.Cursor.Initialize();
                gatherHelper.AddProjectedSurfaceWithFaceRemoval(curveElement,
                                                                null,
                                                                BMdGraphicsType.Physical,
                                                                BMdComponentType.Shell,
                                                                this.controlwidth,
                                                                DPoint3d.FromXYZ(0, 1, 0));
            }
            // Only a FLUID coil draws geometry: two round pipe stubs of the clamped coil diameter
            // on the chosen face, both coiloffset back from the run end.
            if (coiltype == "FLUID")
            {
                BMechEndData pipeEndData = new BMechEndData();
                pipeEndData.Width = this.coildiameter;
                pipeEndData.Depth = this.coildiameter;
                pipeEndData.Shape = BMdEndShape.Round;
                BMechEndData pipeEndData2 = new BMechEndData();
                pipeEndData2.Width = this.coildiameter;
                pipeEndData2.Depth = this.coildiameter;
                pipeEndData2.Shape = BMdEndShape.Round;

                gatherHelper.Cursor.Initialize();
                // The cursor is rotated by 3*pi/2 or pi/2 about yaw or pitch to point the stub out
                // of the chosen face. Top and bottom stubs sit on the Z faces, spread along Y
                // about the centreline runoffset. Front and back stubs sit on the Y faces, spread
                // along Z. If the side matches none of the four values, no branch runs and the
                // stub is added at the cursor as it was just initialized.
                if (coilconnectionside == "TOP")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Yaw, 4.71238898038469);
                    // First top stub sits at +coilconnectionoffset/2 from the centreline. Example:
                    // runoffset 5, spacing 4 gives y = 7, and the second stub below is at y = 3.
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset+this.coilconnectionoffset/2,
                        this.bodyheight / 2);
                }
                else if (coilconnectionside == "BACK")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Pitch, 1.5707963267948966);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset + bodywidth / 2,
                        -this.coilconnectionoffset / 2);
                }
                else if (coilconnectionside == "FRONT")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Pitch, 4.71238898038469);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset - bodywidth / 2,
                        this.coilconnectionoffset / 2);
                }
                else if (coilconnectionside == "BOTTOM")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Yaw, 1.5707963267948966);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset - this.coilconnectionoffset/2,
                        -this.bodyheight / 2);
                }
                gatherHelper.AddSurface(pipeEndData,
                                        pipeEndData2,
                                        DPoint3d.FromXYZ(0,0,0), 
                                        BMdGraphicsType.Physical, 
                                        BMdComponentType.Shell,
                                        2);

                // The second stub mirrors the first, using the opposite sign on the connection
                // offset for each side.
                gatherHelper.Cursor.Initialize();
                if (coilconnectionside == "TOP")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Yaw, 4.71238898038469);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset - this.coilconnectionoffset / 2,
                        this.bodyheight / 2);
                }
                else if (coilconnectionside == "BACK")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Pitch, 1.5707963267948966);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset + bodywidth / 2,
                        this.coilconnectionoffset / 2);
                }
                else if (coilconnectionside == "FRONT")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Pitch, 4.71238898038469);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset - bodywidth / 2,
                        -this.coilconnectionoffset / 2);
                }
                else if (coilconnectionside == "BOTTOM")
                {
                    gatherHelper.Cursor.Rotate(BMdCursorDirection.Yaw, 1.5707963267948966);
                    gatherHelper.Cursor.Location = DPoint3d.FromXYZ(
                        this.runPort.Location.x - this.coiloffset,
                        runoffset + this.coilconnectionoffset / 2,
                        -this.bodyheight / 2);
                }
                gatherHelper.AddSurface(pipeEndData,
                                        pipeEndData2,
                                        DPoint3d.FromXYZ(0, 0, 0),
                                        BMdGraphicsType.Physical,
                                        BMdComponentType.Shell,
                                        2);
            }

            //main body duct
            BMechEndData startEndData = new BMechEndData();
            startEndData.Shape = BMdEndShape.Rectangular;
            // The main inlet duct turns the half-body rectangle (bodywidth/2 by bodyheight) into
            // the round main inlet, with the round end slightly smaller than the port diameter.
            double maindepth = this.bodywidth / 2;
            startEndData.Width = maindepth;
            startEndData.Depth = this.bodyheight;
            BMechEndData endEndData = new BMechEndData();
            endEndData.Shape = BMdEndShape.Round;
            endEndData.Width = this.maindiameter-0.0001;
            endEndData.Depth = this.maindiameter-0.0001;

            gatherHelper.Cursor.Initialize();
            // The cursor Y reduces to 0, the main port centre, and the end offset passed below
            // also reduces to 0, so the transition runs straight along X. Example: width 20 gives
            // -5 + 5 = 0.
            gatherHelper.Cursor.Location = DPoint3d.FromXYZ(0, mainoffset+startEndData.Width/2, 0);
            gatherHelper.AddDifference(startEndData,
                                        endEndData,
                                        DPoint3d.FromXYZ(0, (inletsidedistance + maindiameter / 2) - startEndData.Width / 2, 0),
                                        BMdComponentType.Shell,
                                        BMdGraphicsType.Physical);
            
            //second duct
            startEndData.Shape = BMdEndShape.Rectangular;
            // This is the other half of the body width, so both inlet ducts together fill the full
            // width.
            double inlet2Depth = bodywidth - maindepth;
            startEndData.Width = inlet2Depth;
            startEndData.Depth = this.bodyheight;
            endEndData.Shape = BMdEndShape.Round;
            endEndData.Width = this.inlet2diameter - 0.0001;
            endEndData.Depth = this.inlet2diameter - 0.0001;

            gatherHelper.Cursor.Initialize();
            // The cursor Y reduces to 3*bodywidth/4 - bodywidth/4 = bodywidth/2, the second inlet
            // centre, so the Y offset computed from inlet2Port is 0. Example: width 20 gives y =
            // 10.
            gatherHelper.Cursor.Location = DPoint3d.FromXYZ(0,
                                                            mainoffset + this.bodywidth - startEndData.Width / 2, 
                                                            0);
            gatherHelper.AddDifference(startEndData,
                                        endEndData,
                                        DPoint3d.FromXYZ(0, this.inlet2Port.Location.y - gatherHelper.Cursor.Location.y, 0),
                                        BMdComponentType.Shell,                                      
                                        BMdGraphicsType.Physical);

            //connected run duct
            startEndData.Shape = BMdEndShape.Rectangular;
            // The run duct turns the full body cross-section into the slightly reduced run
            // rectangle, centred at the run port on the body's centreline.
            startEndData.Width = this.bodywidth;
            startEndData.Depth = this.bodyheight;
            BMechEndData runEndData = new BMechEndData();
            runEndData.Shape = BMdEndShape.Rectangular;
            runEndData.Width = this.runwidth - 0.0001;
            runEndData.Depth = this.runheight - 0.0001;

            gatherHelper.Cursor.Initialize();
            gatherHelper.Cursor.Location = DPoint3d.FromXYZ(this.length, runoffset, 0);
            gatherHelper.AddDifference(startEndData,
                                        runEndData,
                                        DPoint3d.Zero,
                                        BMdComponentType.Shell,
                                        BMdGraphicsType.Physical);

            // Every gathered piece becomes one element, which is then tagged with the physical
            // graphics type and symbology.
            elements.Add(gatherHelper.Create());
            
            this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Physical);

            // Add Hvac End preps
            elements.AddRange(this.CreateHvacEndPreps());

            // The result holds the gathered body followed by the HVAC end preps.
            return elements;
        }

        #endregion Create 3D Elements
    }
}
