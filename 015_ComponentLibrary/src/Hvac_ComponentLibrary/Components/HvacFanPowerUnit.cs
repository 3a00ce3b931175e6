/*
 * Models a fan powered HVAC terminal unit as a parametric solid with one round inlet port and one
 * rectangular outlet port. Setup reads every dimension from the component's EC properties and
 * calls ValidateProperties. ValidateProperties clamps the values into consistent ranges and writes
 * each corrected value back to the EC object. Setup then positions both ports and rebuilds the
 * placement points. Create3DElements calls Setup first, then gathers the body box, an optional
 * control box, optional fluid coil stubs, inlet and outlet face plates and the induction chamber
 * into one element, and appends end preparation graphics. The body spans Y from -bodywidth/4 to
 * 3*bodywidth/4, so the round inlet is centred at the origin in the first half of the width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
  /// <summary>
  /// Port order matters: index 0 holds the round main port and index 1 the rectangular run port.
  /// Setup, ValidateProperties and Create3DElements all rely on that order.
  /// </summary>
  [ComVisible(true)]
  public class HvacFanPowerUnit : HvacComponent
  {

    #region Private Fields
    private bool _initialized = false;
    
    //Body Property Variables
    double maindiameter;
    double inductiondepth;
    double inductionwidth;
    double inductionlength;
    /// <summary>
    /// Distance of the induction opening from the body's bottom face.
    /// </summary>
    double inductionbottomdistance;
    /// <summary>
    /// Distance of the induction opening from the body's +Y face, inside the inlet half of the
    /// width.
    /// </summary>
    double inductionsidedistance;
    double runheight;
    double runwidth;
    double bodywidth;
    double bodyheight;
    double length;

    //Control Property Variables
    double controlwidth;
    double controlheight;
    double controllength;
    double controlsideoffset;
    double controltopoffset;

    //Coil Property Variables
    double coildiameter;
    double coiloffset;
    double coilconnectionoffset;
    /// <summary>
    /// Not read from properties; Setup derives it after validation as the side gap around the main
    /// duct within half the body width.
    /// </summary>
    double inletsidedistance;
    /// <summary>
    /// Outlet offsets position the run port: the side distance is measured from the +Y face and the
    /// bottom distance from the bottom face.
    /// </summary>
    double outletsidedistance;
    double outletbottomdistance;
    /// <summary>
    /// Upper-cased in Setup. "NONE" skips all coil validation, "ELECTRIC" and "FLUID" get minimum
    /// diameters, and only "FLUID" produces coil graphics.
    /// </summary>
    string coiltype;
    string coilconnectionside;
    string controlconnectionside;
    /// <summary>
    /// Setup sets this to true on every call. ValidateProperties clears it when any control
    /// dimension is under the minimum, and a cleared flag skips the control box.
    /// </summary>
    bool m_controlUnit;
    #endregion

    /// <summary>
    /// Replaced in Setup by the instances held in _ports, so these fields track the list rather
    /// than the constructor's objects.
    /// </summary>
    protected RoundGasPort mainPort;
    protected RectangularGasPort runPort;

    #region Constructor
    /// <summary>
    /// Creates the two ports with IDs 1 and 2 and adds them in that order, which fixes their
    /// indexes in _ports.
    /// </summary>
    public HvacFanPowerUnit() : base()
    {
      _discipline = (ushort)BMdDiscipline.Mechanical;

      this.mainPort = new RoundGasPort();
      this.mainPort.ID = 1;
      this.mainPort.Name = "MAIN_PORT";
      this.runPort = new RectangularGasPort();

      this.runPort.ID = 2;
      this.runPort.Name = "RUN_PORT";
      _ports.Add(mainPort);
      _ports.Add(runPort);
    }
    #endregion

    #region Protected Methods
    #region Property Validation

    /// <summary>
    /// Validates the independent properties of this fan powered unit.
    /// </summary>
    public void ValidateProperties()
    {

      //min value 1mm
      double minValue = HvacUtil.ConvertValue(1.0);

      //validate body dimensions
      if (this.bodywidth < minValue)
      {
        // Each correction updates both the field and the EC property, so the stored value matches
        // what is drawn.
        this.bodywidth = minValue;
        this._bmECObject.SetDoubleValue("WIDTH", this.bodywidth);
      }
      if (this.bodyheight < minValue)
      {
        this.bodyheight = minValue;
        this._bmECObject.SetDoubleValue("HEIGHT", this.bodyheight);
      }
      if (this.length < minValue)
      {
        this.length = minValue;
        this._bmECObject.SetDoubleValue("LENGTH", this.length);
      }
	  ///>main diameter validation. Main diameter has to to be equal or less than 1/2 bodywidth and body height
	  if (this.maindiameter < minValue)
      {
        this.maindiameter = minValue;
        this._bmECObject.SetDoubleValue("MAIN_DIAMETER", this.maindiameter);
      }
      // The diameter is capped first by body height and then by half the body width, because the
      // round inlet occupies one half. For example, width 0.6, height 0.4 and diameter 0.5 become
      // 0.4 and then 0.3.
      if (maindiameter > bodyheight)
      {
        this.maindiameter = bodyheight;
        this._bmECObject.SetDoubleValue("MAIN_DIAMETER", this.maindiameter);
      }
      if (maindiameter > bodywidth / 2)
      {
        this.maindiameter = bodywidth / 2;
        this._bmECObject.SetDoubleValue("MAIN_DIAMETER", this.maindiameter);
      }
	  //run height 
	  if (this.runheight < minValue)
      {
        // The lower and upper checks are exclusive branches here. A value raised to the minimum is
        // not re-checked against the body size.
        this.runheight = minValue;
        this._bmECObject.SetDoubleValue("RUN_HEIGHT", this.runheight);
      }
      else if (this.runheight > bodyheight)
      {
        this.runheight = bodyheight;
        this._bmECObject.SetDoubleValue("RUN_HEIGHT", this.runheight);
      }
	  //run width 
	  if (this.runwidth < minValue)
      {
        this.runwidth = minValue;
        this._bmECObject.SetDoubleValue("RUN_WIDTH", this.runwidth);
      }
      else if (this.runwidth > bodywidth)
      {
        this.runwidth = bodywidth;
        this._bmECObject.SetDoubleValue("RUN_WIDTH", this.runwidth);
      }
	  
	  // validate induction depth
	  if (this.inductiondepth < minValue)
      {
        this.inductiondepth = minValue;
        this._bmECObject.SetDoubleValue("INDUCTION_DEPTH", this.inductiondepth);
      }
      else if (this.inductiondepth > bodyheight)
      {
        this.inductiondepth = bodyheight;
        this._bmECObject.SetDoubleValue("INDUCTION_DEPTH", this.inductiondepth);
      }
	  //Induction width validation
	  if (this.inductionwidth < minValue)
      {
        this.inductionwidth = minValue;
        this._bmECObject.SetDoubleValue("INDUCTION_WIDTH", this.inductionwidth);
      }
      else if (this.inductionwidth > bodywidth / 2)
      {
        // The induction opening sits in the inlet half beside the main duct, so its width is
        // capped at half the body width.
        this.inductionwidth = bodywidth/2;
        this._bmECObject.SetDoubleValue("INDUCTION_WIDTH", this.inductionwidth);
      }
	  //Induction length validation
	  if (this.inductionlength < minValue)
      {
        this.inductionlength = minValue;
        this._bmECObject.SetDoubleValue("INDUCTION_LENGTH", this.inductionlength);
      }
      else if (this.inductionlength > length)
      {
        this.inductionlength = length;
        this._bmECObject.SetDoubleValue("INDUCTION_LENGTH", this.inductionlength);
      }
	  //Validate induction bottom distance
	  double indBottomMax = bodyheight - this.inductiondepth;
	  // The range is 0 to bodyheight - inductiondepth, so the opening stays inside the body.
	  // Height 0.4 with depth 0.25 allows at most 0.15.
	  if (this.inductionbottomdistance < 0)
      {
        this.inductionbottomdistance = 0;
        this._bmECObject.SetDoubleValue("INDUCTION_BOTTOM_DISTANCE", this.inductionbottomdistance);
      }
      else if (this.inductionbottomdistance > indBottomMax)
      {
        this.inductionbottomdistance = indBottomMax;
        this._bmECObject.SetDoubleValue("INDUCTION_BOTTOM_DISTANCE", this.inductionbottomdistance);
      }
	  //Validate induction side distance
	  double indSideMax = bodywidth/2 - this.inductionwidth;
	  // The range is 0 to bodywidth/2 - inductionwidth, measured inward from the +Y face within
	  // the inlet half.
	  if (this.inductionsidedistance < 0)
      {
        this.inductionsidedistance = 0;
        this._bmECObject.SetDoubleValue("INDUCTION_SIDE_DISTANCE", this.inductionsidedistance);
      }
      else if (this.inductionsidedistance > indSideMax)
      {
        this.inductionsidedistance = indSideMax;
        this._bmECObject.SetDoubleValue("INDUCTION_SIDE_DISTANCE", this.inductionsidedistance);
      }
	  //Validate body width to accommodate main pipe and induction width
	  if (bodywidth < (this.maindiameter + this.inductionwidth))
      {
        // The width is widened only after the main diameter and induction offsets have been
        // clamped against the earlier width.
        this.bodywidth = this.maindiameter + this.inductionwidth;
        this._bmECObject.SetDoubleValue("WIDTH", this.bodywidth);
      }
	  
	  //validate outlet side distance
	  if((this.outletsidedistance < 0))
	  {
		  this.outletsidedistance = 0;
		  this._bmECObject.SetDoubleValue("OUTLET_SIDE_DISTANCE",this.outletsidedistance);
	  }
	  // The run opening must fit across the body, so the range is 0 to bodywidth - runwidth. Width
	  // 0.6 with run width 0.3 allows up to 0.3.
	  if((this.outletsidedistance > bodywidth-runwidth))
	  {
		  this.outletsidedistance = bodywidth-runwidth;
		  this._bmECObject.SetDoubleValue("OUTLET_SIDE_DISTANCE",this.outletsidedistance);
	  }
	  //validate outlet bottom distance 
	  if((this.outletbottomdistance <  0))
	  {
		  this.outletbottomdistance = 0;
		  this._bmECObject.SetDoubleValue("OUTLET_BOTTOM_DISTANCE",this.outletbottomdistance);
	  }
	  // Likewise, the range is 0 to bodyheight - runheight, measured up from the bottom face.
	  if((this.outletbottomdistance >  bodyheight-runheight))
	  {
		  this.outletbottomdistance = bodyheight-runheight;
		  this._bmECObject.SetDoubleValue("OUTLET_BOTTOM_DISTANCE",this.outletbottomdistance);
	  }

	  //validate control width
	  if(this.controlwidth < 0)
	  {
		  this.controlwidth = 0;
		  this._bmECObject.SetDoubleValue("CONTROL_WIDTH",this.controlwidth);
	  }
	  // Control sizes are only bounded here. The two offsets below are clamped using these
	  // already-bounded sizes, so this order matters.
	  if(this.controlwidth > bodywidth)
	  {
		  this.controlwidth = bodywidth;
		  this._bmECObject.SetDoubleValue("CONTROL_WIDTH",this.controlwidth);
	  }
	  //validate control height
	  if(this.controlheight < 0)
	  {
		  this.controlheight = 0;
		  this._bmECObject.SetDoubleValue("CONTROL_HEIGHT",this.controlheight);
	  }
	  if(this.controlheight > bodyheight)
	  {
		  this.controlheight = bodyheight;
		  this._bmECObject.SetDoubleValue("CONTROL_HEIGHT",this.controlheight);
	  }
	  //validate control length
	  if(this.controllength < 0)
	  {
		  this.controllength = 0;
		  this._bmECObject.SetDoubleValue("CONTROL_LENGTH",this.controllength);
	  }
	  if(this.controllength > length)
	  {
		  this.controllength = length;
		  this._bmECObject.SetDoubleValue("CONTROL_LENGTH",this.controllength);
	  }
	  //validate control side offset
	  if(this.controlwidth < minValue  ||  this.controlheight < minValue  ||  this.controllength < minValue )
	  {
		  // Any control dimension under the minimum disables the control box in Create3DElements.
		  // Its sizes and offsets are still clamped.
		  this.m_controlUnit = false;
	  }
	  if(this.controlsideoffset < 0)
	  {
		  this.controlsideoffset = 0;
		  this._bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET",this.controlsideoffset);
	  }
	  // The side offset runs along X from the inlet face, so the control box ends no later than
	  // the body length.
	  if(this.controlsideoffset > length-controllength)
	  {
		  this.controlsideoffset = length-controllength;
		  this._bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET",this.controlsideoffset);
	  }
	  //validate control top offset
	  if(this.controltopoffset < 0)
	  {
		  this.controltopoffset = 0;
		  this._bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET",this.controltopoffset);
	  }
	  // For TOP and BOTTOM, Create3DElements extrudes the control height across the body width, so
	  // the bound uses bodywidth. For other sides the height runs along Z and the bound uses
	  // bodyheight.
	  if((this.controlconnectionside == "TOP") || (this.controlconnectionside == "BOTTOM") )
	  {
		  if(this.controltopoffset > bodywidth-controlheight)
		  {
			  this.controltopoffset = bodywidth-controlheight;
			  this._bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET",this.controltopoffset);
		  }
	  }
	  else
	  {
		  if(this.controltopoffset > bodyheight-controlheight)
		  {
			  this.controltopoffset = bodyheight-controlheight;
			  this._bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET",this.controltopoffset);
		  }		  
	  }

	  //validate coil diameter
	  if(this.coildiameter < 0)
	  {
		  this.coildiameter = 0;
		  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
      }
	  // When the coil type is "NONE", the coil diameter keeps only its non-negative clamp, and the
	  // coil offsets are not validated at all.
	  if(this.coiltype != "NONE")
	  {
		  // A plain or flange end on the run port forces a zero coil diameter. Create3DElements
		  // then draws no coil, because it needs a diameter above 0.001. The offset clamps below
		  // still run with zero diameter.
		  if( ((GasPort)this.runPort).EndPreparation == "HVAC_PLAIN_END" || ((GasPort)this.runPort).EndPreparation == "HVAC_FLANGE_END")
		  {
			  this.coildiameter = 0;
			  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
			  
          }
		  else
		  {
			  // Minimum diameters are a tenth of the 1 mm minimum for electric coils and half of
			  // it for fluid coils.
			  if(this.coildiameter < (minValue * 0.1) && (this.coiltype == "ELECTRIC") )
			  {
				  coildiameter =  (minValue * 0.1);
				  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
			  }
			  if(this.coildiameter < (minValue * 0.5) && (this.coiltype == "FLUID") )
			  {
				  coildiameter =  (minValue * 0.5);
				  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
			  }
			  if(this.coilconnectionside ==  "TOP" || this.coilconnectionside ==  "BOTTOM")
			  {
				  // For TOP or BOTTOM, an oversized coil is cut to half the smaller of body width
				  // and length. For example, width 0.4, length 0.3 and diameter 0.25 fail 2*0.25
				  // <= 0.4 and become 0.3/2 = 0.15.
				  if((2 * coildiameter >  bodywidth) || (coildiameter > length) )
				  {
					  if(length > bodywidth)
					  {
						  coildiameter = bodywidth/2;
					  }
					  else
					  {
						  coildiameter = length/2;
					  }
					  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
				  }
			  }
			  else if(this.coilconnectionside ==  "FRONT" || this.coilconnectionside ==  "BACK")
			  {
				  if((2 * coildiameter >  bodyheight) || (coildiameter > length) )
				  {
					  if(length > bodyheight)
					  {
						  coildiameter = bodyheight/2;
					  }
					  else
					  {
						  coildiameter = length/2;
					  }
					  this._bmECObject.SetDoubleValue("COIL_OD",this.coildiameter);
				  }
			  }
			  // The run port's end preparation length grows to at least the coil diameter, and the
			  // port is stored back at index 1 of _ports.
			  if(((GasPort)this.runPort).EndPreparationLength < coildiameter)
			  {
				  ((GasPort)this.runPort).EndPreparationLength = coildiameter;
				  if(_ports.Count>1)
				  {
					  _ports[1] = this.runPort;
				  }
			  }
		  }
		  //validate coil offset
		  if(this.coiloffset <   (coildiameter/2))
		  {
			  this.coiloffset = coildiameter/2;
			  this._bmECObject.SetDoubleValue("COIL_OFFSET",this.coiloffset);
		  }
		  if(this.coiloffset >   (length-(coildiameter/2)))
		  {
			  this.coiloffset = (length-(coildiameter/2));
			  this._bmECObject.SetDoubleValue("COIL_OFFSET",this.coiloffset);
		  }
		  // This clamp runs last, so the end preparation length limits the offset even when the
		  // body length allows more. An end preparation of 0.1 with diameter 0.08 caps the offset
		  // at 0.06.
		  if(this.coiloffset >  (((GasPort)this.runPort).EndPreparationLength - (coildiameter/2)))
		  {
			  this.coiloffset = ((GasPort)this.runPort).EndPreparationLength - (coildiameter/2);
			  this._bmECObject.SetDoubleValue("COIL_OFFSET",this.coiloffset);
		  }
		  //validate coil connection offset
		  if(this.coilconnectionoffset <  coildiameter)
		  {
			  // The connection offset is the spacing between the two coil stubs, which
			  // Create3DElements places at plus and minus half of it. It must be at least one
			  // diameter and at most the run size minus one diameter on the chosen face.
			  this.coilconnectionoffset = coildiameter;
			  this._bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET",this.coilconnectionoffset);
		  }
		  if((this.coilconnectionside == "TOP") || (this.coilconnectionside == "BOTTOM"))
		  {
			  if(this.coilconnectionoffset >  (runwidth - coildiameter))
			  {
				  this.coilconnectionoffset = runwidth - coildiameter;
				  this._bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET",this.coilconnectionoffset);
			  }
		  }
		  else if((this.coilconnectionside == "FRONT") || (this.coilconnectionside == "BACK"))
		  {
			  if(this.coilconnectionoffset >  (runheight- coildiameter))
			  {
				  this.coilconnectionoffset = runheight - coildiameter;
				  this._bmECObject.SetDoubleValue("COIL_CONNECTION_OFFSET",this.coilconnectionoffset);
			  }
		  }
		  return;
      }
    }

    #endregion
    #endregion

    #region Public Methods
    /// <summary>
    ///  Set properties of the object starting from ECProperties
    /// </summary>
    public override void Setup()
    {
      if (!this._initialized)
      {
        this._initialized = true;
      }

      // The base setup runs first. The ports are then taken back from _ports, and the as casts
      // leave null if an entry has another port type.
      base.Setup();

		//read ECproperties
        this.mainPort = _ports[0] as RoundGasPort;

        // With fewer than two ports, runPort keeps its earlier instance.
        if (_ports.Count > 1)
        {
          this.runPort = _ports[1] as RectangularGasPort;
        }
        // Every call rereads all properties, replacing values that earlier calls clamped, and
        // validation repeats on the fresh values.
        this.maindiameter = this._bmECObject.GetDoubleValue("MAIN_DIAMETER");
        this.inductiondepth = this._bmECObject.GetDoubleValue("INDUCTION_DEPTH");
        this.inductionwidth = this._bmECObject.GetDoubleValue("INDUCTION_WIDTH");
        this.inductionlength = this._bmECObject.GetDoubleValue("INDUCTION_LENGTH");
        this.inductionbottomdistance = this._bmECObject.GetDoubleValue("INDUCTION_BOTTOM_DISTANCE");
        this.inductionsidedistance = this._bmECObject.GetDoubleValue("INDUCTION_SIDE_DISTANCE");
        this.runheight = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
        this.runwidth = this._bmECObject.GetDoubleValue("RUN_WIDTH");
        this.bodywidth = this._bmECObject.GetDoubleValue("WIDTH");
        this.bodyheight = this._bmECObject.GetDoubleValue("HEIGHT");
        this.length = this._bmECObject.GetDoubleValue("LENGTH");
        this.controlwidth = this._bmECObject.GetDoubleValue("CONTROL_WIDTH");
        this.controlheight = this._bmECObject.GetDoubleValue("CONTROL_HEIGHT");
        this.controllength = this._bmECObject.GetDoubleValue("CONTROL_LENGTH");
        this.controlsideoffset = this._bmECObject.GetDoubleValue("CONTROL_SIDE_OFFSET");
        this.controltopoffset = this._bmECObject.GetDoubleValue("CONTROL_TOP_OFFSET");
		this.controlconnectionside = this.GetPropertyAsString("CONTROL_CONNECTION_SIDE", false);
        // Upper-casing makes the later "TOP", "BOTTOM", "FRONT", "BACK" and coil type checks
        // case-insensitive.
        this.controlconnectionside = this.controlconnectionside.ToUpper();
        this.coildiameter = this._bmECObject.GetDoubleValue("COIL_OD");
        this.coiloffset = this._bmECObject.GetDoubleValue("COIL_OFFSET");
        this.coilconnectionoffset = this._bmECObject.GetDoubleValue("COIL_CONNECTION_OFFSET");
        this.coiltype = this.GetPropertyAsString("COIL_TYPE", false);
        this.coiltype = this.coiltype.ToUpper();
		this.coilconnectionside = this.GetPropertyAsString("COIL_CONNECTION_SIDE", false);
        this.coilconnectionside = this.coilconnectionside.ToUpper();
        this.outletsidedistance = this._bmECObject.GetDoubleValue("OUTLET_SIDE_DISTANCE");
        this.outletbottomdistance = this._bmECObject.GetDoubleValue("OUTLET_BOTTOM_DISTANCE");

        //assume control unit to be true.
        this.m_controlUnit = true;

		//Validate properties
        this.ValidateProperties();
		//calculate some internal properties
		inletsidedistance = (bodywidth/2 - maindiameter)/2;
		
        //ports
        DVector3d direction;
        direction = DVector3d.FromXYZ(0.0, 0.0, 1.0);
        // The main port is the component origin and points along -X, against the body, which
        // extends toward +X.
        mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        mainPort.Orientation = direction;
        mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
        mainPort.Diameter = maindiameter;
		
		// Placement points are rebuilt on each call in port order, main first and run second.
		this._placementPoints.Clear();
		PlacementPoint pp = new PlacementPoint(mainPort);
        pp.IsPort = true;
        this._placementPoints.Add(pp);
		
		// This reduces to -bodywidth/4 whatever the diameter. For example, width 0.6 and diameter
		// 0.2 give inletsidedistance 0.05 and an offset of -0.1 - 0.05 = -0.15.
		double mainVerticalOffset = -(maindiameter/2) - inletsidedistance;
		// The run port sits on the outlet face at X = length. Y is the +Y face (3W/4) minus half
		// the run width and the side distance. Z is the bottom face plus half the run height and
		// the bottom distance. With W 0.6, run width 0.3 and side distance 0, Y = 0.3.
		runPort.Location = DPoint3d.FromXYZ(length, mainVerticalOffset+bodywidth-runwidth/2-outletsidedistance, -bodyheight/2+runheight/2+outletbottomdistance);
        runPort.Orientation = direction;
        runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
        runPort.Width = runwidth;
        runPort.Height = runheight;

        pp = new PlacementPoint(runPort);
        pp.IsPort = true;
        this._placementPoints.Add(pp);

    }

    /// <summary>
    /// Creates the 3D graphics of the component: main body, induction chamber,
    /// optional control unit, optional fluid coil and outlet body.
    /// </summary>
    public override List<ElementHolder> Create3DElements()
    {
      // graphicsList gets the one gathered solid plus end preparation elements. bodyList is reused
      // as the line buffer for each profile.
      List<ElementHolder> graphicsList = new List<ElementHolder>();
      List<ElementHolder> bodyList = new List<ElementHolder>();
      BMGatheredElement csa = _app.CreateGatheredElement();

      // Setup runs on every call, so the graphics reflect current EC properties, and any
      // validation corrections are written back before drawing.
      Setup();

	  //Create Main graphics
	  List<DPoint3d> mainPts = new List<DPoint3d>();
      double mainVerticalOffset = -(maindiameter/2) - inletsidedistance;

      // The body profile is a rectangle in the XZ plane at Y = -bodywidth/4, spanning the full
      // length and height.
      mainPts.Add(DPoint3d.FromXYZ(0.0, mainVerticalOffset, bodyheight/2));
      mainPts.Add(DPoint3d.FromXYZ(length, mainVerticalOffset, bodyheight/2));
      mainPts.Add(DPoint3d.FromXYZ(length, mainVerticalOffset, -bodyheight/2));
      mainPts.Add(DPoint3d.FromXYZ(0.0, mainVerticalOffset, -bodyheight/2));
      bodyList.Add(_app.CreateLineElement(mainPts[0], mainPts[1]));
      bodyList.Add(_app.CreateLineElement(mainPts[1], mainPts[2]));
      bodyList.Add(_app.CreateLineElement(mainPts[2], mainPts[3]));
      bodyList.Add(_app.CreateLineElement(mainPts[3], mainPts[0]));
      ElementHolder eh = _app.CreateComplexShapeElement(bodyList.ToArray(), 0);

      // The array is sized for exactly the two ports the constructor adds.
      DPoint3d[] templatePoints = new DPoint3d[2];
      int count = 0;
      foreach (GasPort port in _ports)
      {
        templatePoints[count++] = port.Location;
      }
      csa.Cursor.Initialize();
      // Projecting the profile by bodywidth along +Y yields the body box from -bodywidth/4 to
      // 3*bodywidth/4.
      csa.AddProjectedSurfaceWithFaceRemoval(eh, templatePoints, BMdGraphicsType.Solid, BMdComponentType.Equipment, bodywidth, DPoint3d.FromXYZ(0, 1, 0));

	  //Create a control unit graphics
	  if(m_controlUnit)
	  {
		  //Create control body
		  mainPts.Clear();
		  bodyList.Clear();
		  // This is the Z of the body's top face. TOP and BOTTOM boxes start here, and BACK and
		  // FRONT boxes hang down from it by the top offset.
		  double mainHeightOffset = bodyheight/2;

		  if(controlconnectionside == "TOP")
		  {
			  // This works out to 3*bodywidth/4 - controlheight - controltopoffset. The box is
			  // extruded by controlheight toward +Y, so it ends controltopoffset short of the +Y
			  // face, and controlwidth is its height above the top face.
			  double controlWidthOffset = bodywidth/2-mainVerticalOffset-controlheight-controltopoffset;
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlWidthOffset, mainHeightOffset+controlwidth));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlWidthOffset, mainHeightOffset+controlwidth));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlWidthOffset, mainHeightOffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlWidthOffset, mainHeightOffset));
		  }
		  else if(controlconnectionside == "BOTTOM")
		  {
			  double controlWidthOffset = bodywidth/2-mainVerticalOffset-controlheight-controltopoffset;
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlWidthOffset, -(mainHeightOffset+controlwidth)));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlWidthOffset, -(mainHeightOffset+controlwidth)));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlWidthOffset, -mainHeightOffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlWidthOffset, -mainHeightOffset));
		  }
		  else if(controlconnectionside == "BACK")
		  {
			  // A BACK box starts on the +Y face and is extruded outward by controlwidth.
			  double controlDepthOffset = mainVerticalOffset+bodywidth;
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlDepthOffset, mainHeightOffset-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlDepthOffset, mainHeightOffset-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlDepthOffset, mainHeightOffset-controlheight-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlDepthOffset, mainHeightOffset-controlheight-controltopoffset));
		  }
		  else
		  {
			  // Any side value other than TOP, BOTTOM or BACK draws the box on the -Y face. It
			  // starts controlwidth outside that face and is extruded back to it.
			  double controlDepthOffset = mainVerticalOffset-controlwidth;
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlDepthOffset, mainHeightOffset-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlDepthOffset, mainHeightOffset-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset+controllength, controlDepthOffset, mainHeightOffset-controlheight-controltopoffset));
			  mainPts.Add(DPoint3d.FromXYZ(controlsideoffset, controlDepthOffset, mainHeightOffset-controlheight-controltopoffset));
		  }
		  bodyList.Add(_app.CreateLineElement(mainPts[0], mainPts[1]));
		  bodyList.Add(_app.CreateLineElement(mainPts[1], mainPts[2]));
		  bodyList.Add(_app.CreateLineElement(mainPts[2], mainPts[3]));
		  bodyList.Add(_app.CreateLineElement(mainPts[3], mainPts[0]));
		  eh = _app.CreateComplexShapeElement(bodyList.ToArray(), 0);
		  csa.Cursor.Initialize();
		  // The extrusion depth is controlheight for TOP and BOTTOM and controlwidth otherwise,
		  // matching the bounds used in ValidateProperties.
		  if(controlconnectionside == "TOP" || controlconnectionside == "BOTTOM")
		  {
			  csa.AddProjectedSurfaceWithFaceRemoval(eh, null, BMdGraphicsType.Solid, BMdComponentType.Equipment, controlheight, DPoint3d.FromXYZ(0, 1, 0));
		  }
		  else
		  {
			  csa.AddProjectedSurfaceWithFaceRemoval(eh, null, BMdGraphicsType.Solid, BMdComponentType.Equipment, controlwidth, DPoint3d.FromXYZ(0, 1, 0));
		  }
		  
	  }
	  //create coil graphics
	  if((coiltype == "FLUID") && (coildiameter > 0.001) )
	  {
		  // The two identical round end descriptions define a straight stub of the coil diameter.
		  // Each stub is drawn once on either side of the run port centre.
		  BMechEndData elbowMainEndData = new BMechEndData();
		  elbowMainEndData.Width = coildiameter;
		  elbowMainEndData.Depth = coildiameter;
		  elbowMainEndData.Shape = BMdEndShape.Round;

		  BMechEndData sweepMainEndData = new BMechEndData();
		  sweepMainEndData.Width = coildiameter;
		  sweepMainEndData.Depth = coildiameter;
		  sweepMainEndData.Shape = BMdEndShape.Round;
		  csa.Cursor.Initialize();
		  // The first stub sits at +connectionoffset/2 across the run face for TOP and BOTTOM, and
		  // at -connectionoffset/2 in Z for BACK and FRONT, moved along X by coiloffset. Any other
		  // side leaves the cursor at its initialized state.
		  if(coilconnectionside == "TOP")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Z, 3 * Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y + coilconnectionoffset/2, runPort.Location.z + runheight/2);
		  }
		  else if(coilconnectionside == "BACK")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Y, Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y + runwidth/2, runPort.Location.z - coilconnectionoffset/2);
		  }
		  else if(coilconnectionside == "FRONT")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Y, 3 * Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y - runwidth/2, runPort.Location.z - coilconnectionoffset/2);
		  }
		  else if(coilconnectionside == "BOTTOM")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Z, Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y + coilconnectionoffset/2, runPort.Location.z - runheight/2);
		  }
		  csa.AddSurface(elbowMainEndData, sweepMainEndData, DPoint3d.FromXYZ(0, 0, 0),BMdGraphicsType.Solid, BMdComponentType.Equipment, 2.0);
		  // The second stub mirrors the first across the run port centre, so the spacing between
		  // them equals the connection offset.
		  csa.Cursor.Initialize();
		  if(coilconnectionside == "TOP")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Z, 3 * Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y - coilconnectionoffset/2, runPort.Location.z + runheight/2);
		  }
		  else if(coilconnectionside == "BACK")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Y, Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y + runwidth/2, runPort.Location.z + coilconnectionoffset/2);
		  }
		  else if(coilconnectionside == "FRONT")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Y, 3 * Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y - runwidth/2, runPort.Location.z + coilconnectionoffset/2);
		  }
		  else if(coilconnectionside == "BOTTOM")
		  {
			  csa.Cursor.Rotate(BMdCursorDirection.Z, Math.PI/2);
			  csa.Cursor.Location = DPoint3d.FromXYZ(runPort.Location.x+coiloffset, runPort.Location.y - coilconnectionoffset/2, runPort.Location.z - runheight/2);
		  }
		  csa.AddSurface(elbowMainEndData, sweepMainEndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Solid, BMdComponentType.Equipment, 2.0);
	  }
	  		 
	  //create fan body graphics
	  BMechEndData mainBodyOuterEndData = new BMechEndData();
	  // This first plate covers the inlet half of the face, with the round main opening cut out.
	  mainBodyOuterEndData.Shape = BMdEndShape.Rectangular;
	  mainBodyOuterEndData.Width = bodywidth/2;
	  mainBodyOuterEndData.Depth = bodyheight;
	  BMechEndData mainBodyInnerEndData = new BMechEndData();
	  mainBodyInnerEndData.Shape = BMdEndShape.Round;
	  // The cut-out is made slightly smaller than the diameter, so it stays inside the outer
	  // section even when clamping makes the diameter equal to the body height.
	  mainBodyInnerEndData.Width = maindiameter-0.0001;
	  mainBodyInnerEndData.Depth = maindiameter-0.0001;
	  csa.Cursor.Initialize();
	  // Y is -bodywidth/4 + bodywidth/4 = 0, so the plate is centred on the main port.
	  csa.Cursor.Location = DPoint3d.FromXYZ(0, mainVerticalOffset+mainBodyOuterEndData.Width/2, 0);
	  csa.AddDifference(mainBodyOuterEndData, mainBodyInnerEndData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdComponentType.Equipment, BMdGraphicsType.Solid);
	  //shape of the main body on the inlet
	  mainBodyOuterEndData.Shape = BMdEndShape.Rectangular;
	  mainBodyOuterEndData.Width = bodywidth/2;	  
	  mainBodyOuterEndData.Depth = bodyheight;	  
	  mainBodyInnerEndData.Shape = BMdEndShape.Rectangular;
	  mainBodyInnerEndData.Width = inductionwidth-0.0001;
	  mainBodyInnerEndData.Depth = inductiondepth-0.0001;
	  csa.Cursor.Initialize();
	  // Y is -bodywidth/4 + 3*bodywidth/4 = bodywidth/2, the centre of the second half of the
	  // inlet face.
	  csa.Cursor.Location = DPoint3d.FromXYZ(0, mainVerticalOffset+mainBodyOuterEndData.Width*1.5, 0);
	  // The opening is shifted from the plate centre to measure its side distance from the +Y face
	  // and its bottom distance from the bottom face. This matches the induction chamber position
	  // below.
	  csa.AddDifference(mainBodyOuterEndData, mainBodyInnerEndData, DPoint3d.FromXYZ(0.0, mainBodyOuterEndData.Width/2 - inductionwidth/2- inductionsidedistance, 
		  inductiondepth/2 - bodyheight/2+inductionbottomdistance), BMdComponentType.Equipment, BMdGraphicsType.Solid);
	  //induction chamber graphics
	  mainBodyOuterEndData.Width = inductionwidth;
	  mainBodyOuterEndData.Depth = inductiondepth;
	  mainBodyOuterEndData.Shape = BMdEndShape.Rectangular;
	  // The chamber runs from X = -inductionlength to the inlet face at X = 0, upstream of the
	  // body. Its Y and Z equal the opening's absolute centre. The cursor is repositioned without
	  // being re-initialized.
	  csa.Cursor.Location = DPoint3d.FromXYZ(-inductionlength, mainVerticalOffset+bodywidth-inductionwidth/2- inductionsidedistance, inductiondepth/2 - bodyheight/2+inductionbottomdistance);
	  csa.AddSurface(mainBodyOuterEndData, mainBodyOuterEndData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.Equipment, inductionlength);
	  //create outlet body graphics
	  mainBodyOuterEndData.Shape = BMdEndShape.Rectangular;
	  mainBodyOuterEndData.Width = bodywidth;
	  mainBodyOuterEndData.Depth = bodyheight;
	  mainBodyInnerEndData.Shape = BMdEndShape.Rectangular;
	  mainBodyInnerEndData.Width = runwidth-0.0001;
	  mainBodyInnerEndData.Depth = runheight-0.0001;
	  csa.Cursor.Initialize();
	  // The outlet plate sits at X = length, centred at Y = bodywidth/4, which is the middle of
	  // the full body width.
	  csa.Cursor.Location = DPoint3d.FromXYZ(length, mainVerticalOffset+bodywidth/2, 0);
	  // The opening offset uses the same formula as the run port location in Setup, so the cut-out
	  // lines up with the port.
	  csa.AddDifference(mainBodyOuterEndData, mainBodyInnerEndData, DPoint3d.FromXYZ(0.0, bodywidth/2-runwidth/2-outletsidedistance, -bodyheight/2+runheight/2+outletbottomdistance), 
		  BMdComponentType.Equipment, BMdGraphicsType.Solid);
      
	  // All pieces added to the gathered element are combined into one element here.
	  graphicsList.Add(csa.Create());
      SetTypeAndSymbology(ref graphicsList, BMdGraphicsType.Solid);
      // End preparation graphics are appended after symbology is set, so SetTypeAndSymbology does
      // not restyle them.
      graphicsList.AddRange(CreateHvacEndPreps());
      return graphicsList;
    }
	#endregion
	
  }
}
