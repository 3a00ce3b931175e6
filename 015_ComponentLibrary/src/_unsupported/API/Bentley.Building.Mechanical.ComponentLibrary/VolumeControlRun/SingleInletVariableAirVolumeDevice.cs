/*
 * Models a single-inlet variable air volume HVAC device as a box-shaped body, with a main inlet
 * port at the origin and a rectangular run port at the far end of its length, an optional control
 * unit box on one side and optional fluid coil connection stubs. Setup reads the component's
 * properties into fields through setFittingDefaults, which clamps them with ValidateProperties and
 * writes any corrected values back to the property object. It then rebuilds the main port when the
 * connection shape has changed and positions both ports and the placement points. Create3DElements
 * calls Setup first, then draws the body, control unit, coil stubs and both end plates from those
 * fields into one gathered element, so the fields are only current after Setup has run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Assemblies;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    // Registers the tool and its editable properties; each attribute key below is a name that
    // setFittingDefaults reads from the property object and ValidateProperties writes back to when
    // it clamps a value.
    [BMechTool(
        "HvacSIVAV",
        "Single Inlet Variable Air Volume Device",
        FdnPart.Class.Library,
        BMdDiscipline.Hvac,
        "2.0.1.0",
        "Variable Airflow Control",
        "AirflowControl",
        false
        )
    ]
    [BMechAttribute("CONNECTION_TYPE", "Connection Type")]
    [BMechAttribute("MAIN_HEIGHT", "Main Port Height", BMdAttrDataType.Distance)]
    [BMechAttribute("MAIN_WIDTH", "Main Port Width", BMdAttrDataType.Distance)]
    [BMechAttribute("MAIN_DIAMETER", "Main Port Diameter", BMdAttrDataType.Distance)]
    [BMechAttribute("RUN_HEIGHT", "Run Port Height", BMdAttrDataType.Distance)]
    [BMechAttribute("RUN_WIDTH", "Run Port Width", BMdAttrDataType.Distance)]
    [BMechAttribute("WIDTH", "Body Width", BMdAttrDataType.Distance, MinValue = 0)]
    [BMechAttribute("HEIGHT", "Body Height", BMdAttrDataType.Distance, MinValue = 0)]
    [BMechAttribute("LENGTH", "Body Length", BMdAttrDataType.Distance, MinValue = 0)]
    [BMechAttribute("CONTROL_WIDTH", "Control Unit Width", BMdAttrDataType.Distance)]
    [BMechAttribute("CONTROL_HEIGHT", "Control Unit Height", BMdAttrDataType.Distance)]
    [BMechAttribute("CONTROL_LENGTH", "Control Unit Length", BMdAttrDataType.Distance)]
    [BMechAttribute("CONTROL_SIDE_OFFSET", "Control Unit Side Offset", BMdAttrDataType.Distance)]
    [BMechAttribute("CONTROL_TOP_OFFSET", "Control Unit Top Offset", BMdAttrDataType.Distance)]
    [BMechAttribute("COIL_TYPE", "Coil Type")]
    [BMechAttribute("COIL_OD", "Coil Outer Diameter/Width", BMdAttrDataType.Distance)]
    [BMechAttribute("COIL_OFFSET", "Coil Offset", BMdAttrDataType.Distance)]
    [BMechAttribute("COIL_CONNECTION_SIDE", "Coil Connection Side")]
    [BMechAttribute("COIL_CONNECTION_OFFSET", "Coil Connection Offset", BMdAttrDataType.Distance)]

    public class SingleInletVariableAirVolumeDevice : HvacComponent
        {
        // Local copies of the component's properties, loaded by setFittingDefaults and then
        // clamped in place by ValidateProperties before any geometry uses them.
        private double mainheight;
        private double mainwidth;
        private double maindiameter;
        private double runheight;
        private double runwidth;
        private double bodywidth;
        private double bodyheight;
        private double length;
        private double controlwidth;
        private double controlheight;
        private double controllength;
        private double controlsideoffset;
        private double controltopoffset;
        private double coildiameter;
        private double coiloffset;
        private double coilconnectionoffset;
        // String properties are stored upper-cased, so the comparisons against "ROUND", "FLUID",
        // "TOP" and similar literals match whatever case the property holds.
        private string coiltype;
        private string coilconnectionside;
        private string connectiontype;
        // Whether the control unit box is drawn; set to true on every property load and cleared by
        // ValidateProperties when any control dimension is smaller than the minimum size.
        private bool m_controlUnit;
        // Only the main port field matching the current connection type is used; the run port is
        // rectangular for every connection type.
        private RectangularGasPort mainPort_rect, runPort;
        private RoundGasPort mainPort_round;
        private OvalGasPort mainPort_oval;

        // Starts with two rectangular ports, so the first Setup call infers "RECTANGULAR" from
        // _ports[0] as the previous shape and rebuilds the main port only if the property asks for
        // another shape.
        public SingleInletVariableAirVolumeDevice()
            {
            _discipline = (ushort)BMdDiscipline.Hvac;
            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";
            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            _ports.Add(mainPort_rect);
            _ports.Add(runPort);
            }
        // Clamps every dimension into a range that keeps the parts inside or against the body, and
        // stores each corrected value back into the property object so the user sees it. Bounds
        // depend on earlier results (body size first, then ports, control unit and coil), so the
        // order of the checks matters. connectiontype, coiltype and coilconnectionside must
        // already be loaded, which setFittingDefaults does before calling this.
        public void ValidateProperties()
            {
            // Smallest allowed size for body, port and length dimensions, obtained by converting 1
            // through HvacUtil.ConvertValue.
            double iota = HvacUtil.ConvertValue(1);
            if (bodywidth < iota)
                {
                bodywidth = iota;
                _bmECObject.SetDoubleValue("WIDTH", bodywidth);
                }
            if (bodyheight < iota)
                {
                bodyheight = iota;
                _bmECObject.SetDoubleValue("HEIGHT", bodyheight);
                }
            // A round main port is limited by both body dimensions, because the circle has to fit
            // inside the body cross section; for example a body 8 wide and 6 high caps the
            // diameter at 6.
            if (connectiontype.Equals("ROUND"))
                {
                if (maindiameter < iota)
                    {
                    maindiameter = iota;
                    _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
                    }
                if (maindiameter > bodyheight)
                    {
                    maindiameter = bodyheight;
                    _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
                    }
                if (maindiameter > bodywidth)
                    {
                    maindiameter = bodywidth;
                    _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
                    }
                }
            else
                {
                // The lower bound is checked first and the upper bound is skipped once it applies;
                // this works because body height and width were already raised to at least iota
                // above.
                if (mainheight < iota)
                    {
                    mainheight = iota;
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
                    }
                else if (mainheight > bodyheight)
                    {
                    mainheight = bodyheight;
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
                    }
                if (mainwidth < iota)
                    {
                    mainwidth = iota;
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
                    }
                else if (mainwidth > bodywidth)
                    {
                    mainwidth = bodywidth;
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
                    }
                }


            if (runheight < iota)
                {
                runheight = iota;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
                }
            else if (runheight > bodyheight)
                {
                runheight = bodyheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
                }

            if (runwidth < iota)
                {
                runwidth = iota;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
                }
            else if (runwidth > bodywidth)
                {
                runwidth = bodywidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
                }
            if (length < iota)
                {
                length = iota;
                _bmECObject.SetDoubleValue("LENGTH", length);
                }
            // The control unit may stick out sideways by up to twice the body width, but cannot be
            // taller than the body or longer than it.
            if (controlwidth < 0)
                {
                controlwidth = 0;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", controlwidth);
                }
            if (controlwidth > bodywidth * 2)
                {
                controlwidth = bodywidth * 2;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", controlwidth);
                }
            if (controlheight < 0)
                {
                controlheight = 0;
                _bmECObject.SetDoubleValue("CONTROL_HEIGHT", controlheight);
                }
            if (controlheight > bodyheight)
                {
                controlheight = bodyheight;
                _bmECObject.SetDoubleValue("CONTROL_HEIGHT", controlheight);
                }
            if (controllength < 0)
                {
                controllength = 0;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", controllength);
                }
            if (controllength > length)
                {
                controllength = length;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", controllength);
                }
            // A control dimension smaller than iota (for example a width clamped to 0) turns off
            // drawing of the control unit instead of raising the dimension.
            if (controlwidth < iota || controlheight < iota || controllength < iota)
                {
                m_controlUnit = false;
                }
            if (controlsideoffset < 0)
                {
                controlsideoffset = 0;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", controlsideoffset);
                }
            // Keeps the control box inside the body's length: with length 20 and control length 5
            // the side offset is capped at 15.
            if (controlsideoffset > (length - controllength))
                {
                controlsideoffset = length - controllength;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", controlsideoffset);
                }
            if (controltopoffset < 0)
                {
                controltopoffset = 0;
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", controltopoffset);
                }
            // Keeps the control box below the top of the body: with body height 10 and control
            // height 4 the top offset is capped at 6.
            if (controltopoffset > bodyheight - controlheight)
                {
                controltopoffset = bodyheight - controlheight;
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", controltopoffset);
                }
            // The coil diameter gets a small floor, and a larger floor of half of iota when the
            // coil type is "FLUID".
            if (coildiameter < iota * 0.1)
                {
                coildiameter = iota * 0.1;
                _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
                }
            if (coildiameter < iota * 0.5 && coiltype == "FLUID")
                {
                coildiameter = iota * 0.5;
                _bmECObject.SetDoubleValue("COIL_OD", coildiameter);
                }
            // Coils on the top or bottom face must fit across the body width; coils on the front
            // or back face must fit across the body height. When they don't, the diameter becomes
            // half of the smaller of length and that face dimension: width 10, length 6, diameter
            // 7 gives 14 > 10, and since 6 is not greater than 10 the diameter becomes 3.
            if (coilconnectionside == "TOP" || coilconnectionside == "BOTTOM")
                {
                if ((2 * coildiameter) > bodywidth || coildiameter > length)
                    {
                    if (length > bodywidth)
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
            else if (coilconnectionside == "FRONT" || coilconnectionside == "BACK")
                {
                if ((2 * coildiameter) > bodyheight || coildiameter > length)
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

            // Keeps the coil stub centre, placed at length minus coiloffset, at least half a
            // diameter from both ends of the body.
            if (coiloffset < coildiameter / 2)
                {
                coiloffset = coildiameter / 2;
                _bmECObject.SetDoubleValue("COIL_OFFSET", coiloffset);
                }
            if (coiloffset > length - (coildiameter / 2))
                {
                coiloffset = length - coildiameter / 2;
                _bmECObject.SetDoubleValue("COIL_OFFSET", coiloffset);
                }
            // The two stub centres sit coilconnectionoffset apart, so a value of at least one
            // diameter keeps them from overlapping. The upper bound keeps each stub's outer edge
            // at offset/2 + d/2 no farther than half the face dimension. For example, a width of
            // 10 and a diameter of 2 give a maximum offset of 8, which puts the edges at ±5.
            if (coilconnectionoffset < coildiameter)
                {
                coilconnectionoffset = coildiameter;
                _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
                }
            // A connection side other than TOP, BOTTOM, FRONT or BACK skips this upper bound and
            // the size fit above.
            if (coilconnectionside == "TOP" || coilconnectionside == "BOTTOM")
                {
                if (coilconnectionoffset > bodywidth - coildiameter)
                    {
                    coilconnectionoffset = bodywidth - coildiameter;
                    _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
                    }
                }
            else if (coilconnectionside == "FRONT" || coilconnectionside == "BACK")
                {
                if (coilconnectionoffset > bodyheight - coildiameter)
                    {
                    coilconnectionoffset = bodyheight - coildiameter;
                    _bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET", coilconnectionoffset);
                    }
                }

            }
        // Refreshes all fields from the property object, resets the control unit flag and then
        // validates, so every call to Setup works from current, clamped values.
        private void setFittingDefaults()
            {
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            bodywidth = _bmECObject.GetDoubleValue("WIDTH");
            bodyheight = _bmECObject.GetDoubleValue("HEIGHT");
            length = _bmECObject.GetDoubleValue("LENGTH");
            controlwidth = _bmECObject.GetDoubleValue("CONTROL_WIDTH");
            controlheight = _bmECObject.GetDoubleValue("CONTROL_HEIGHT");
            controllength = _bmECObject.GetDoubleValue("CONTROL_LENGTH");
            controlsideoffset = _bmECObject.GetDoubleValue("CONTROL_SIDE_OFFSET");
            coildiameter = _bmECObject.GetDoubleValue("COIL_OD");
            coiloffset = _bmECObject.GetDoubleValue("COIL_OFFSET");
            coilconnectionoffset = _bmECObject.GetDoubleValue("COIL_CONNECTION_OFFSET");
            // Upper-casing here is what lets ValidateProperties, Setup and Create3DElements
            // compare against upper-case literals only.
            coiltype = GetPropertyAsString("COIL_TYPE", false);
            coiltype = coiltype.ToUpper();
            coilconnectionside = GetPropertyAsString("COIL_CONNECTION_SIDE", false);
            coilconnectionside = coilconnectionside.ToUpper();
            controltopoffset = _bmECObject.GetDoubleValue("CONTROL_TOP_OFFSET");
            connectiontype = GetPropertyAsString("CONNECTION_TYPE", false);
            connectiontype = connectiontype.ToUpper();
            // Must be set before ValidateProperties, which can only clear it; otherwise a control
            // unit turned off once would stay off after its dimensions become valid again.
            m_controlUnit = true;
            ValidateProperties();
            // Publishes the connection type as the component shape property, using the upper-cased
            // value.
            SetPropertyAsString("COMPONENT_SHAPE", connectiontype, true);
            }
        // Builds the ports to match the current properties. It remembers the connection type from
        // the previous call, or infers it from the runtime type of the current main port on the
        // first call. It then reloads properties and replaces both ports only when the shape
        // changed. Finally it sets each port's location, direction and size, rebuilds the
        // placement points and copies the port list into the property object.
        public override void Setup()
            {
            // Captured before setFittingDefaults overwrites connectiontype, so it holds the shape
            // the existing ports were built for.
            string portTypeString = connectiontype;
            if (portTypeString == null)
            {
            	if (this._ports[0].GetType() == typeof(RectangularGasPort))
            	{
            		portTypeString = "RECTANGULAR";
            	}
            	else
            	{
            		if (this._ports[0].GetType() == typeof(RoundGasPort))
            		{
            			portTypeString = "ROUND";
            		}
            		else
            		{
            			if (this._ports[0].GetType() == typeof(OvalGasPort))
            			{
            				portTypeString = "OVAL";
            			}
            		}
            	}
            }
            	
            base.Setup();
            setFittingDefaults();
            // Picks up the run port object currently in the list, which base.Setup may have
            // supplied in place of the one created in the constructor.
            if (this._ports.Count > 1)
            	this.runPort = (this._ports[1] as RectangularGasPort);
            // When the shape changed, both ports are recreated and swapped into the property
            // object by index, so the main port must stay at index 0 and the run port at index 1.
            if (connectiontype.Equals("RECTANGULAR") && portTypeString != null && portTypeString != this.connectiontype)
            {
            	this.mainPort_rect = new RectangularGasPort();
            	this.runPort = new RectangularGasPort();
            	this.mainPort_rect.Width = this.mainwidth;
            	this.mainPort_rect.Height = this.mainheight;
            	this._ports.Clear();
            	this._ports.Add(this.mainPort_rect);
            	this._ports.Add(this.runPort);
            	this._bmECObject.ReplacePort(this.mainPort_rect, this._bmECObject.Ports[0]);
            	this._bmECObject.ReplacePort(this.runPort, this._bmECObject.Ports[1]);
            }
            else
            {
            	if (connectiontype.Equals("ROUND") && portTypeString != null && portTypeString != this.connectiontype)
            	{
            		this.mainPort_round = new RoundGasPort();
            		this.runPort = new RectangularGasPort();
            		this.mainPort_round.Diameter = this.maindiameter;
            		// A round inlet also sets main width and height to the diameter, so code that
            		// reads those two fields sees the round port's size.
            		this.mainwidth = this.maindiameter;
            		this.mainheight = this.maindiameter;
            		this._ports.Clear();
            		this._ports.Add(this.mainPort_round);
            		this._ports.Add(this.runPort);
            		this._bmECObject.ReplacePort(this.mainPort_round, this._bmECObject.Ports[0]);
            		this._bmECObject.ReplacePort(this.runPort, this._bmECObject.Ports[1]);
            	}
            	else
            	{
            		if (connectiontype.Equals("OVAL") && portTypeString != null && portTypeString != this.connectiontype)
            		{
            			this.mainPort_oval = new OvalGasPort();
            			this.runPort = new RectangularGasPort();
            			this.mainPort_oval.Width = this.mainwidth;
            			this.mainPort_oval.Height = this.mainheight;
            			this._ports.Clear();
            			this._ports.Add(this.mainPort_oval);
            			this._ports.Add(this.runPort);
            			this._bmECObject.ReplacePort(this.mainPort_oval, this._bmECObject.Ports[0]);
            			this._bmECObject.ReplacePort(this.runPort, this._bmECObject.Ports[1]);
            		}
            	}
            }
            // The main port sits at the origin facing -X, and the run port sits at x = length
            // facing +X, so airflow runs along the X axis through the body.
            DVector3d normal = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DPoint3d location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            DVector3d direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
            this._ports[0].ID = 1;
            this._ports[0].Name = "MAIN_PORT";
            this._ports[0].Location = location;
            this._ports[0].Orientation = normal;
            this._ports[0].Direction = direction;
            // The cast only succeeds because the rebuild above made _ports[0] the type that
            // matches connectiontype; a connection type other than the three handled shapes leaves
            // the main port unsized.
            if (connectiontype.Equals("RECTANGULAR"))
            {
            	(this._ports[0] as RectangularGasPort).Width = this.mainwidth;
            	(this._ports[0] as RectangularGasPort).Height = this.mainheight;
            }
            else
            {
            	if (connectiontype.Equals("ROUND"))
            	{
            		(this._ports[0] as RoundGasPort).Diameter = this.maindiameter;
            	}
            	else
            	{
            		if (connectiontype.Equals("OVAL"))
            		{
            			(this._ports[0] as OvalGasPort).Width = this.mainwidth;
            			(this._ports[0] as OvalGasPort).Height = this.mainheight;
            		}
            	}
            }
            if (this._ports.Count > 1)
            	this.runPort = (this._ports[1] as RectangularGasPort);
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";
            // The run port location is what Create3DElements uses as the reference for coil stub
            // positions, so it must equal the body length.
            this.runPort.Location = DPoint3d.FromXYZ(this.length, 0.0, 0.0);
            this.runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            this.runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
            this.runPort.Width = this.runwidth;
            this.runPort.Height = this.runheight;
            // Placement points are rebuilt from scratch, one per port, so they stay in step after
            // a port swap.
            this._placementPoints.Clear();
            foreach (GasPort gasPort in this._ports)
            {
            	PlacementPoint placementPoint = new PlacementPoint(gasPort);
            	placementPoint.IsPort = true;
            	this._placementPoints.Add(placementPoint);
            }
            // Replaces the property object's port list with the local one, so both hold the same
            // port objects.
            this._bmECObject.Ports.Clear();
            this._bmECObject.Ports.AddRange(this._ports);
            }
        // Returns the device's geometry. Setup runs first, so the fields and ports match the
        // properties. Then the parts are added to one gathered element with the cursor reset
        // before each part: the body box, the optional control unit box, the optional fluid coil
        // stubs, and the end plates at x = 0 and x = length. Type and symbology are applied
        // afterwards, and the HVAC end preps are appended.
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> eeList = new List<ElementHolder>();
            List<ElementHolder> shapePrimitives = new List<ElementHolder>();

            // gather up a new element
            BMGatheredElement gathered = this._app.CreateGatheredElement();

            this.Setup();

            // Sized for two port locations, one for each port that Setup places.
            DPoint3d[] points = new DPoint3d[2];


            List<DPoint3d> dList = new List<DPoint3d>();
            // The body outline is drawn in the plane y = -bodywidth/2, spanning x from 0 to length
            // and z from -bodyheight/2 to +bodyheight/2. Projecting it by bodywidth along +Y gives
            // a box centred on the X axis.
            double bw2 = (-(bodywidth / 2));
            dList.Add(DPoint3d.FromXYZ(0.0, bw2, (bodyheight / 2)));
            dList.Add(DPoint3d.FromXYZ(length, bw2, (bodyheight / 2)));
            dList.Add(DPoint3d.FromXYZ(length, bw2, -(bodyheight / 2)));
            dList.Add(DPoint3d.FromXYZ(0.0, bw2, -(bodyheight / 2)));

            shapePrimitives.Add(this._app.CreateLineElement(dList[0], dList[1]));
            shapePrimitives.Add(this._app.CreateLineElement(dList[1], dList[2]));
            shapePrimitives.Add(this._app.CreateLineElement(dList[2], dList[3]));
            shapePrimitives.Add(this._app.CreateLineElement(dList[3], dList[0]));

            ElementHolder pHolder = this._app.CreateComplexShapeElement(shapePrimitives.ToArray(), 0);
            // Collects the main port location at x = 0 and the run port location at x = length,
            // which are passed with the body projection.
            int count = 0;
            foreach (GasPort port in _ports)
                {
                points[count++] = port.Location;
                }

            gathered.Cursor.Initialize();
            gathered.AddProjectedSurfaceWithFaceRemoval(pHolder, points, BMdGraphicsType.Wireframe, BMdComponentType.Main, bodywidth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
            if (m_controlUnit)
                {
                dList.Clear();
                shapePrimitives.Clear();
                // The control outline lies controlwidth beyond the body's -Y face and is projected
                // by controlwidth along +Y, so it ends flush against that face. For example, a
                // body width of 10 and a control width of 4 give a plane at y = -9 extruded to y =
                // -5. Its top is controltopoffset below the top of the body.
                dList.Add(DPoint3d.FromXYZ(controlsideoffset, bw2 - controlwidth, (bodyheight / 2) - controltopoffset));
                dList.Add(DPoint3d.FromXYZ(controlsideoffset + controllength, bw2 - controlwidth, (bodyheight / 2) - controltopoffset));
                dList.Add(DPoint3d.FromXYZ(controlsideoffset + controllength, bw2 - controlwidth, ((bodyheight / 2) - controlheight - controltopoffset)));
                dList.Add(DPoint3d.FromXYZ(controlsideoffset, bw2 - controlwidth, ((bodyheight / 2) - controlheight - controltopoffset)));
                shapePrimitives.Add(this._app.CreateLineElement(dList[0], dList[1]));
                shapePrimitives.Add(this._app.CreateLineElement(dList[1], dList[2]));
                shapePrimitives.Add(this._app.CreateLineElement(dList[2], dList[3]));
                shapePrimitives.Add(this._app.CreateLineElement(dList[3], dList[0]));
                pHolder = this._app.CreateComplexShapeElement(shapePrimitives.ToArray(), 0);
                gathered.Cursor.Initialize();
                gathered.AddProjectedSurfaceWithFaceRemoval(pHolder, null, BMdGraphicsType.Wireframe, BMdComponentType.Main, controlwidth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

                }
            BMechEndData endData;
            BMechEndData endData2;
            // Only the "FLUID" coil type produces geometry; any other value except "NONE" passes
            // this check and draws nothing.
            if (coiltype != "NONE")
                {
                if (coiltype == "FLUID")
                    {
                    endData = new BMechEndData();
                    endData.Width = coildiameter;
                    endData.Depth = coildiameter;
                    endData.Shape = BMdEndShape.Circular;

                    endData2 = new BMechEndData();
                    endData2.Width = coildiameter;
                    endData2.Depth = coildiameter;
                    endData2.Shape = BMdEndShape.Circular;

                    gathered.Cursor.Initialize();
                    // Each stub is centred at x = length - coiloffset on the chosen face and
                    // rotated so it points out of that face. The two stubs sit at
                    // +coilconnectionoffset/2 and -coilconnectionoffset/2 across the face.
                    if (coilconnectionside == "TOP")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.X, Math.PI * 3 / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, coilconnectionoffset / 2, bodyheight / 2);
                        }
                    else if (coilconnectionside == "BACK")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.Y, Math.PI / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, bodywidth / 2, -coilconnectionoffset / 2);
                        }
                    else if (coilconnectionside == "FRONT")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.Y, Math.PI * 3 / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, -bodywidth / 2, coilconnectionoffset / 2);
                        }
                    else if (coilconnectionside == "BOTTOM")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.X, Math.PI / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, -coilconnectionoffset / 2, -bodyheight /2 );
                        }
                    gathered.AddSurface(endData, endData2, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Wireframe, BMdComponentType.Main, 2.0);
                    // The cursor is reinitialized before the second stub, so its rotation and
                    // location are set from the same starting state as the first stub's.
                    gathered.Cursor.Initialize();

                    if (coilconnectionside == "TOP")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.X, Math.PI * 3 / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, -coilconnectionoffset / 2, bodyheight / 2);
                        }
                    else if (coilconnectionside == "BACK")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.Y, Math.PI / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, bodywidth / 2, coilconnectionoffset / 2);
                        }
                    else if (coilconnectionside == "FRONT")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.Y, Math.PI * 3 / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, -bodywidth / 2, -coilconnectionoffset / 2);
                        }
                    else if (coilconnectionside == "BOTTOM")
                        {
                        gathered.Cursor.Rotate(BMdCursorDirection.X, Math.PI / 2);
                        gathered.Cursor.Location = DPoint3d.FromXYZ(this.runPort.Location.x - coiloffset, coilconnectionoffset / 2, -bodyheight / 2);
                        }

                    gathered.AddSurface(endData, endData2, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Wireframe, BMdComponentType.Main, 2.0);
                    }
                }
            // The main opening is shaped to the connection type and made 0.0001 smaller than the
            // port in each dimension; for a connection type other than these three, mEndData keeps
            // its default settings.
            BMechEndData mEndData = new BMechEndData();
            if (connectiontype.Equals("ROUND"))
                {
                mEndData.Shape = BMdEndShape.Circular;
                mEndData.Width = this.maindiameter - 0.0001;
                mEndData.Depth = this.maindiameter - 0.0001;
                }
            else if (connectiontype.Equals("RECTANGULAR"))
                {
                mEndData.Shape = BMdEndShape.Rectangular;
                mEndData.Width = this.mainwidth - 0.0001;
                mEndData.Depth =  this.mainheight - 0.0001;
                }
            else if (connectiontype.Equals("OVAL"))
                {
                mEndData.Shape = BMdEndShape.Elliptical;
                mEndData.Width = this.mainwidth - 0.0001;
                mEndData.Depth = this.mainheight - 0.0001;
                }


            // The run opening is always rectangular, and like the main opening it is made 0.0001
            // smaller than the port.
            BMechEndData rEndData = new BMechEndData();
            rEndData.Shape = BMdEndShape.Rectangular;
            rEndData.Width = this.runwidth - 0.0001;
            rEndData.Depth = this.runheight - 0.0001;

            BMechEndData bodyEndData = new BMechEndData();
            bodyEndData.Shape = BMdEndShape.Rectangular;
            bodyEndData.Width = this.bodywidth;
            bodyEndData.Depth = this.bodyheight;
            gathered.Cursor.Initialize();
            // Each end plate is the body cross section minus the port opening; the first is drawn
            // at the origin for the main port.
            gathered.AddDifference(bodyEndData, mEndData, DPoint3d.Zero, BMdComponentType.Main, BMdGraphicsType.Wireframe);
            // Moves the cursor to the run end at x = length for the second plate, using the same
            // body section but the run port opening.
            gathered.Cursor.Location = DPoint3d.FromXYZ(this.length, 0f, 0f);
            gathered.AddDifference(bodyEndData, rEndData, DPoint3d.Zero, BMdComponentType.Main, BMdGraphicsType.Wireframe);

            eeList.Add(gathered.Create());

            // Type and symbology are applied to the gathered geometry before the end preps are
            // appended, so those preps are not part of that call.
            this.SetTypeAndSymbology(ref eeList, BMdGraphicsType.Wireframe);
            eeList.AddRange(CreateHvacEndPreps());
            return eeList;
            }
        }
    }
