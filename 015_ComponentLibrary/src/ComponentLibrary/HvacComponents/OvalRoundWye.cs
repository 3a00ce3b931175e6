/*
 * Builds a three-port oval-to-round wye or bullhead tee fitting, with one oval main port and two
 * round run ports. Setup drives it: it refreshes the ports from the inherited port list, has
 * setFittingDefaults read dimensions from the backing object and clamp or recompute them,
 * optionally stamps catalog data, then places and orients the ports and adds one placement point
 * per port. Create3DElements calls Setup first and then builds body, insulation, end preparation
 * and centerline geometry from the same fields, so those fields must be refreshed by Setup before
 * any geometry method runs. Clamped or recomputed values are written back to the object's
 * properties so the stored data matches the drawn shape.
 */
using System; 
using System.Collections.Generic; 

using Bentley.Geometry;
using Bentley.Building.Mechanical.Api; 
using Bentley.Building.Mechanical.Components;
 
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// class that represents a simple OvalRoundWye object
    /// </summary>
    public class OvalRoundWye : HvacComponent
    {
        // 
        // data members
        //
        private Boolean m_initialized = false;

        // oval points
        private double m_main_Height;
        /// <summary>
        /// checkMainDim keeps the width strictly greater than the height, and the width then caps
        /// both run diameters and bounds the run offsets.
        /// </summary>
        private double m_main_Width;
        // angles
        private double m_run1_Angle;
        /// <summary>
        /// The run1 values position RUN_PORT on the +Y side. The angle is in degrees, 45 for a
        /// branch and 90 for a bullhead, and Setup converts it to radians only when it rotates the
        /// port.
        /// </summary>
        private double m_run1_Diameter;
        private double m_run1_Offset;
        private double m_run1_Length;
        // other branch data
        private double m_run2_Angle;
        /// <summary>
        /// Run2 mirrors run1 on the -Y side: Setup places it at (length, -offset) and rotates it by
        /// the negated angle.
        /// </summary>
        private double m_run2_Diameter;
        private double m_run2_Offset;
        private double m_run2_Length;

        /// <summary>
        /// The crotch length goes only to the wye geometry builder. It is either clamped between
        /// half and one and a half times the run1 diameter or computed by Set_Lindab_Type.
        /// </summary>
        private double m_crotch_Length;
        /// <summary>
        /// Only setFittingDefaults sets this, from OVAL_ROUND_WYE_TYPE. It selects the 90 degree
        /// layout, the bullhead catalog codes, the bullhead point layout in the geometry builder
        /// and the centerline junction offset.
        /// </summary>
        private bool m_bullHead;

        /// <summary>
        /// Aligns COMPONENT_TYPE with the wall construction named in the current spec. A
        /// double-wall spec forces DOUBLEWALL_ONE unless the value already contains double, and a
        /// single-wall spec forces SINGLEWALL unless it already contains single. Matching is
        /// case-insensitive through ToLower, and specs without the manufacturer keyword are left
        /// alone. The spec is read from the API, so GetLindabValues sets the current spec name
        /// before calling this.
        /// </summary>
        private void checkContructionConfiguration()
        {
            Api.BMECApi bmApi = Api.BMECApi.Instance;

            // get spec name
            string specName = bmApi.CurrentSpecName;

            if (specName.ToLower().Contains("lindab"))
            {
                // The double-wall test comes first, so a name containing both wall keywords is
                // treated as double wall.
                if (specName.ToLower().Contains("doublewall"))
                {
                    // Get the construction configuration prompt
                    string constructionConfig = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!constructionConfig.ToLower().Contains("double"))
                    {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (specName.ToLower().Contains("singlewall"))
                {
                    // Get the construction configuration prompt
                    string constructionConfig = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!constructionConfig.ToLower().Contains("single"))
                    {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
                
            }
        }


        /// <summary>
        /// Setup reassigns these from _ports on every call; the constructor's instances are only
        /// the initial list entries.
        /// </summary>
        protected OvalGasPort mainPort;
        protected RoundGasPort runPort1;
        protected RoundGasPort runPort2;

        /// <summary>
        /// Sets male end preparations on all three ports: a fixed 2.0 length on the oval main port
        /// and a length derived from each run diameter. It must run after setFittingDefaults has
        /// clamped the diameters.
        /// </summary>
        private void SetEndprepValues()
        {
            this.mainPort.EndPreparation = "HVAC_MALE_END";
            this.mainPort.EndPreparationLength = 2.0;

            this.runPort1.EndPreparation = "HVAC_MALE_END";
            this.runPort1.EndPreparationLength = this.Get_ConnectionLength(this.m_run1_Diameter);

            this.runPort2.EndPreparation = "HVAC_MALE_END";
            this.runPort2.EndPreparationLength = this.Get_ConnectionLength(this.m_run2_Diameter);

        }
 
        //
        // Constructor
        //
        /// <summary>
        /// constructor for OvalRoundWye object
        /// </summary>
        public OvalRoundWye()
        {
            this._discipline = (ushort)BMdDiscipline.HVAC;

            this.mainPort = new OvalGasPort();

            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort1 = new RoundGasPort();

            this.runPort1.ID = 2;
            this.runPort1.Name = "RUN_PORT";

            this.runPort2 = new RoundGasPort();
     
            this.runPort2.ID = 3;
            this.runPort2.Name = "BRANCH_PORT";
            
            // Insertion order fixes the index contract that Setup relies on: index 0 is the oval
            // main port, and indices 1 and 2 are the round run and branch ports.
            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort1);
            this._ports.Add(this.runPort2);

        }


        /// <summary>
        /// Resolves the spec, fixes the construction type and, for matching manufacturer specs,
        /// writes the device code, description and manufacturer. A null SPECIFICATION returns with
        /// nothing changed. An empty one falls back to the API's current spec, while a non-empty
        /// one becomes the current spec before checkContructionConfiguration reads it. Specs
        /// lacking both wall keywords get manufacturer, device code and description cleared; a
        /// matching spec that also contains safe is left unchanged.
        /// </summary>
        private void GetLindabValues()
        {
            Api.BMECApi bmApi = Api.BMECApi.Instance;
            string specifiedSpec = "";

            // getting the specification
            specifiedSpec = this.GetPropertyAsString("SPECIFICATION", false);
            if (specifiedSpec == null)
            {
                return;
            }

            if (specifiedSpec != "")
            {
                bmApi.CurrentSpecName = specifiedSpec;
            }
            else
            {
                specifiedSpec = bmApi.CurrentSpecName;
            }

            this.checkContructionConfiguration();

            if (specifiedSpec.ToLower().Contains("lindab-singlewall") || specifiedSpec.ToLower().Contains("lindab-doublewall"))
            {
                if (!specifiedSpec.ToLower().Contains("safe"))
                {                
                   this.SetEndprepValues();

                   this._bmECObject.SetStringValue("SPECIFICATION", specifiedSpec);
                   double wallThickness = this.GetWallThickness();
                    

                   // Device codes join the width, height, run1 and run2 diameters with hyphens,
                   // adding the wall thickness when it is nonzero. For example, a bullhead with
                   // width 20, height 10, diameters 8 and 6 and zero wall gives FORBHTC-20-10-8-6.
                   if (m_bullHead == true)
                   {
                       
                       if (wallThickness != 0)
                       {
                           this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", ("FORBHTCI-" + this.m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run1_Diameter.ToString() + "-" + m_run2_Diameter.ToString() + "-" + wallThickness.ToString())); 
                           this._bmECObject.SetStringValue("DESCRIPTION", "Double Wall Diverted flow oval to round bullhead tee" );
                       }
                       else
                       {
                           this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", ("FORBHTC-" + this.m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run1_Diameter.ToString() + "-" + m_run2_Diameter.ToString()));
                           this._bmECObject.SetStringValue("DESCRIPTION", "Diverted flow oval to round bullhead tee");
                       }
                   }
                   else
                   {
                       if (wallThickness != 0)
                       {
                           this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", ("FORYCI-" + this.m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run1_Diameter.ToString() + "-" + m_run2_Diameter.ToString()+ "-" + wallThickness.ToString()));
                           this._bmECObject.SetStringValue("DESCRIPTION", "Double Wall 45� oval to round wye branch");
                       }
                       else
                       {
                           this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", ("FORYC-" + this.m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run1_Diameter.ToString() + "-" + m_run2_Diameter.ToString()));
                           this._bmECObject.SetStringValue("DESCRIPTION", "45� oval to round wye branch");
                       }
                   }

                   this._bmECObject.SetStringValue("MANUFACTURER", "Lindab");

                   return;
                }
            }
            else
            {
                this._bmECObject.SetStringValue("MANUFACTURER", "");
                this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                this._bmECObject.SetStringValue("DESCRIPTION", "");
            }

        }

        /// <summary>
        /// method to setup all the components and data members common to this object
        /// </summary>
        public override void Setup()
        {
            // one-time operations that will only happen once during object's lifetime
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // call parent setup, which clears port geometry
            base.Setup();


           
            // Ports are re-read by index from _ports. The run references are refreshed only when
            // the list holds exactly three entries; otherwise the earlier references are kept.
            this.mainPort = this._ports[0] as OvalGasPort;

            if (this._ports.Count == 3)
            {
                this.runPort1 = this._ports[1] as RoundGasPort;
                this.runPort2 = this._ports[2] as RoundGasPort;
            }

            
            // This must come before GetLindabValues and the port placement below, because both use
            // the dimensions it reads and clamps.
            this.setFittingDefaults();

            // Catalog data is stamped only when imperialFlag is set; setFittingDefaults reads
            // MANUFACTURER under the same flag.
            if (this.imperialFlag)
            {
                GetLindabValues();
            }
            
            // geometry setup
            if (this.mainPort != null)
            {
                // The main port sits at the origin facing -X with Z as its orientation, so the
                // runs extend toward +X.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort.Height = this.m_main_Height;
                this.mainPort.Width = this.m_main_Width;

            }

            // Converts degrees to radians, so 45 gives about 0.7854. The cursor is rotated about
            // Z, and its first and third columns become the port direction and orientation.
            double Angle = this.m_run1_Angle * Math.PI / 180.0;
            double Length = this.m_run1_Length;
            double Offset = this.m_run1_Offset;

            BMCursor Curs = new BMCursor();
            Curs.Rotate(BMdCursorDirection.Z, Angle);

            DVector3d _l, _o, _d;

            _o = Curs.Orientation.GetColumn(2);
            _d = Curs.Orientation.GetColumn(0);

            _o.NormalizeInPlace();
            _d.NormalizeInPlace();

            if (this.runPort1 != null)
            {
                // Run1 goes at (length, offset, 0); for example, length 12 and offset 14 place it
                // at (12, 14, 0).
                this.runPort1.Location = DPoint3d.FromXYZ(Length, Offset, 0);
                this.runPort1.Orientation = _o;
                this.runPort1.Direction = _d;
                this.runPort1.Diameter = this.m_run1_Diameter;
            }

            Angle = this.m_run2_Angle * Math.PI / 180.0;
            Length = this.m_run2_Length;
            Offset = this.m_run2_Offset;

            Curs = new BMCursor();
            // The negated angle here and the negated Y offset below mirror run2 about the X axis
            // relative to run1.
            Curs.Rotate(BMdCursorDirection.Z, -Angle);

            _d = Curs.Orientation.GetColumn(0);
            _o = Curs.Orientation.GetColumn(2);

            _o.NormalizeInPlace();
            _d.NormalizeInPlace();

            if (this.runPort2 != null)
            {
                this.runPort2.Location = DPoint3d.FromXYZ(Length, -Offset, 0);
                this.runPort2.Orientation = _o;
                this.runPort2.Direction = _d;
                this.runPort2.Diameter = this.m_run2_Diameter;
            }

            // attach placement points to ports
            this._placementPoints.Clear();

            // Placement points are rebuilt on every Setup, one per non-null port, in main, run,
            // branch order.
            if (this.mainPort != null)
            {
                PlacementPoint _pp = new PlacementPoint(this.mainPort);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            if (this.runPort1 != null)
            {
                PlacementPoint _pp = new PlacementPoint(this.runPort1);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            if (this.runPort2 != null)
            {
                PlacementPoint _pp = new PlacementPoint(this.runPort2);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }
        }

        /// <summary>
        /// method to create 3D elements for an OvalRoundWye object
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Reset before the body area is passed to CalculateOutsideSurfaceArea below.
            this.surfaceArea = 0.0;

            List<ElementHolder> _ehList = new List<ElementHolder>();

            //
            // common component setup
            //
            this.Setup();

            Oval_Wye_Geometry OvalWyeGeometry = new Oval_Wye_Geometry(this.m_main_Width, this.m_main_Height, this.m_run1_Diameter, this.m_run2_Diameter);
           
            // Point array containing the 20 points of the oval-round 45 degree wye geometry
            DPoint3d[] Points = new DPoint3d[21];

            // Initialize to zero
            double dOffset = 0.0;

            // The geometry builder takes the bullhead choice as an integer flag: 1 for bullhead
            // and 0 for branch.
            int _bullhead = 0;

            if (m_bullHead == true)
            {
                _bullhead = 1;
            }


            OvalWyeGeometry.Set_Wye_Properties(this.m_run1_Angle, this.m_run1_Length, this.m_run1_Offset,
                                               this.m_run2_Angle, this.m_run2_Length, this.m_run2_Offset,
                                               this.m_crotch_Length);
            // A zero offset produces the body surface. CreateInsulation makes the same call with
            // the insulation thickness as the offset.
            OvalWyeGeometry.Calculate_Points(ref Points, _bullhead, dOffset);

            _ehList.AddRange(OvalWyeGeometry.Create_Oval_Wye_Body(ref Points));

            this.CalculateOutsideSurfaceArea(OvalWyeGeometry.m_SurfaceArea);

            //
            // set attributes on geometry
            //
            if (_ehList != null)
            {
                this.SetTypeAndSymbology(ref _ehList, BMdGraphicsType.Body);
            }

            // insulation
            if (this._insulationThickness != 0.0)
            {
                // Insulation is built only when the thickness is nonzero, and it uses the fields
                // left by the Setup call above.
                List<ElementHolder> _insulation = this.CreateInsulation();

                if (_insulation != null)
                {
                    _ehList.AddRange(_insulation);
                }
            }

            // endpreps            
            _ehList.AddRange(this.CreateHvacEndPreps());
            
            // centerline
            if (this._addcenterline == true)
            {
                List<ElementHolder> _centerline = this.CreateCenterLine();
                _ehList.AddRange(_centerline);
            }

            return _ehList;
        }

        /// <summary>
        /// method to create insulation geometry in 3D
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            // Rebuilds the wye with the same dimensions but pushes the points outward by the
            // insulation thickness. It does not call Setup, so it depends on the fields from the
            // most recent Setup.
            List<ElementHolder> _ehList = new List<ElementHolder>();

            /* 
             * This code gets the points on the external side of the wall thickness.
             * Because of this there is no need to calculate an offset due to wall thickness.
             */           
            Oval_Wye_Geometry OvalWyeGeometry = new Oval_Wye_Geometry(this.m_main_Width, this.m_main_Height, this.m_run1_Diameter, this.m_run2_Diameter);

            // Point array containing the 20 points of the oval-round 45 degree wye geometry
            DPoint3d[] Points = new DPoint3d[21];

            // Initialize to the insulation thickness
            double dOffset = this._insulationThickness;

            int _bullhead = 0;

            if (m_bullHead == true)
            {
                _bullhead = 1;
            }

            OvalWyeGeometry.Set_Wye_Properties(this.m_run1_Angle, this.m_run1_Length, this.m_run1_Offset,
                                               this.m_run2_Angle, this.m_run2_Length, this.m_run2_Offset,
                                               this.m_crotch_Length);
            OvalWyeGeometry.Calculate_Points(ref Points, _bullhead, dOffset);

            _ehList.AddRange(OvalWyeGeometry.Create_Oval_Wye_Body(ref Points));


            if (_ehList != null)
            {
                this.SetTypeAndSymbology(ref _ehList, BMdGraphicsType.Insulation);
            }

            return _ehList;
        }

        /// <summary>
        /// method to create centerline geometry in 3D
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            // Draws three lines that meet at a junction point on the X axis ahead of the main
            // port: main to junction, then junction to each run port. It reads both run port
            // locations, so both run ports must be set.
            List<ElementHolder> _ehList = new List<ElementHolder>();
            double _maxDim;
            double _r;
                

            // get the interior corner.
            DPoint3d _x = new DPoint3d();
            _x = this.mainPort.Location;

            /* We want to get the point mid way on the interior side. */
            DPoint3d _center = DPoint3d.FromXYZ(_x.X, this.mainPort.Location.Y, this.mainPort.Location.Z);

            if (this.m_bullHead == true)
            {
                // The bullhead junction is a quarter of the run1 diameter from the main port; for
                // example, diameter 10 gives x = 2.5.
                _r = this.m_run1_Diameter * 0.25;  /* Quadrant of the Diameter */

                DPoint3d _t = new DPoint3d();
                _t = this.mainPort.Location;
                _center = DPoint3d.FromXYZ(_t.X + _r, this.mainPort.Location.Y, this.mainPort.Location.Z);

            }
            else
            {
                // The branch junction is 0.20711 times the main width ahead of the main port; for
                // example, width 20 gives x = 4.1422, the same corner value Set_Lindab_Type uses.
                _maxDim = 0.20711 * this.m_main_Width;  /* Tan 22.5 */
                
                DPoint3d _t = new DPoint3d();
                _t = this.mainPort.Location;
                _center = DPoint3d.FromXYZ(_t.X + _maxDim, this.mainPort.Location.Y, this.mainPort.Location.Z);
            }

            _ehList.Add(this._app.CreateLineElement(this.mainPort.Location, _center));
            _ehList.Add(this._app.CreateLineElement(_center, this.runPort1.Location));
            _ehList.Add(this._app.CreateLineElement(_center, this.runPort2.Location));
    
            if (_ehList != null)
            {
                this.SetTypeAndSymbology(ref _ehList, BMdGraphicsType.Centerline);
            }

            return _ehList;
        }

        /// <summary>
        /// Loads dimensions from the backing object and applies the wye type. It clamps the main
        /// and run sizes, then either clamps the stored offsets, lengths and crotch or recomputes
        /// them for the manufacturer layout. Every clamped value is written back to its property.
        /// minOffset is the lower bound for main dimensions and diameters, and a margin on the
        /// offset and length minimums.
        /// </summary>
        public void setFittingDefaults()
        {
            // Now check all dynamic Angle constraints
            double minOffset = HvacUtil.ConvertValue(.4);  // MIN DIA


            this.m_main_Height = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.m_main_Width = this._bmECObject.GetDoubleValue("MAIN_WIDTH");
            this.m_run1_Diameter = this._bmECObject.GetDoubleValue("RUN1_DIAMETER");
            this.m_run2_Diameter = this._bmECObject.GetDoubleValue("RUN2_DIAMETER");
            this.m_run1_Angle = 45;
            this.m_run2_Angle = 45;
            string _wyeType = "";

            // An empty type defaults to BRANCH. Matching is case-insensitive, and any value other
            // than BULLHEAD keeps the 45 degree branch.
            _wyeType = this.GetPropertyAsString("OVAL_ROUND_WYE_TYPE", false);
            if (_wyeType == "")
            {
                _wyeType = "BRANCH";
            }
            _wyeType = _wyeType.ToUpper();
            m_bullHead = false;

            if (_wyeType == "BULLHEAD")
            {
                this.m_bullHead = true;
                this.m_run1_Angle = 90;
                this.m_run2_Angle = 90;

            }

            // Main dimensions are fixed first because the diameter caps below use the adjusted
            // width.
            this.checkMainDim(minOffset);
            //check diameter constraints
            if (this.m_run1_Diameter < minOffset)
            {
                this.m_run1_Diameter = minOffset;
                this._bmECObject.SetDoubleValue("RUN1_DIAMETER", this.m_run1_Diameter);
            }
            // Each run diameter is clamped into [minOffset, width]; for example, width 12 and
            // diameter 14 give 12.
            if (this.m_run1_Diameter > this.m_main_Width)
            {
                this.m_run1_Diameter = this.m_main_Width;
                this._bmECObject.SetDoubleValue("RUN1_DIAMETER", this.m_run1_Diameter);
            }

            if (this.m_run2_Diameter < minOffset)
            {
                this.m_run2_Diameter = minOffset;
                this._bmECObject.SetDoubleValue("RUN2_DIAMETER", this.m_run2_Diameter);
            }
            if (this.m_run2_Diameter > this.m_main_Width)
            {
                this.m_run2_Diameter = this.m_main_Width;
                this._bmECObject.SetDoubleValue("RUN2_DIAMETER", this.m_run2_Diameter);
            }
            /* The branch diameter cannot be greater than the run. */
            if (this.m_bullHead && this.m_run2_Diameter > this.m_run1_Diameter)
            {
                // Only bullhead tees cap run2 at the run1 diameter; a branch wye may keep a larger
                // run2.
                this.m_run2_Diameter = this.m_run1_Diameter;
                this._bmECObject.SetDoubleValue("RUN2_DIAMETER", this.m_run2_Diameter);
            }     
                              

            string _manufacturer = "";
            // Manufacturer is read only under imperialFlag; otherwise it stays empty and the
            // generic clamping branch runs. A null value also fails the comparison below and takes
            // that same branch.
            if (this.imperialFlag)
            {
               _manufacturer = this.GetPropertyAsString("MANUFACTURER", false);
            }
            if (_manufacturer != null)
            {
                _manufacturer = _manufacturer.ToUpper();
            }
            if (_manufacturer != "LINDAB")
            {

                this.m_run1_Offset = this._bmECObject.GetDoubleValue("RUN1_OFFSET");
                this.m_run1_Length = this._bmECObject.GetDoubleValue("RUN1_LENGTH");
                this.m_run2_Offset = this._bmECObject.GetDoubleValue("RUN2_OFFSET");
                this.m_run2_Length = this._bmECObject.GetDoubleValue("RUN2_LENGTH");
                this.m_crotch_Length = this._bmECObject.GetDoubleValue("CROTCH_LENGTH");

                // All bounds come from the main width and the run1 diameter and apply to both
                // runs. For example, width 20 and run1 diameter 10 give offsets in [10 +
                // minOffset, 20], lengths in [5 + minOffset, 20] and crotch in [5, 15].
                double _run1_minOffset = this.m_main_Width * 0.5 + minOffset;  /* 1/2 width */
                double _run1_maxOffset = this.m_main_Width;                    /* full width */

                double _run1_minLength = this.m_run1_Diameter * 0.5 + minOffset;  /* Half the diameter */
                double _run1_maxLength = this.m_run1_Diameter * 2.0;              /* Twice the diameter */

                double _minCrotch = this.m_run1_Diameter * 0.5;               /* Half the diameter */
                double _maxCrotch = this.m_run1_Diameter + (this.m_run1_Diameter * 0.5);  /* 1-1/2 the diameter  */

                // The minimum is checked before the maximum, so when a minimum exceeds its maximum
                // the maximum wins.
                if (this.m_run1_Offset < _run1_minOffset)
                {
                    this.m_run1_Offset = _run1_minOffset;
                    this._bmECObject.SetDoubleValue("RUN1_OFFSET", this.m_run1_Offset);
                }
                if (this.m_run1_Offset > _run1_maxOffset)
                {
                    this.m_run1_Offset = _run1_maxOffset;
                    this._bmECObject.SetDoubleValue("RUN1_OFFSET", this.m_run1_Offset);
                }

                if (this.m_run1_Length < _run1_minLength)
                {
                    this.m_run1_Length = _run1_minLength;
                    this._bmECObject.SetDoubleValue("RUN1_LENGTH", this.m_run1_Length);
                }
                if (this.m_run1_Length > _run1_maxLength)
                {
                    this.m_run1_Length = _run1_maxLength;
                    this._bmECObject.SetDoubleValue("RUN1_LENGTH", this.m_run1_Length);
                }

                if (this.m_run2_Offset < _run1_minOffset)
                {
                    this.m_run2_Offset = _run1_minOffset;
                    this._bmECObject.SetDoubleValue("RUN2_OFFSET", this.m_run2_Offset);
                }
                if (this.m_run2_Offset > _run1_maxOffset)
                {
                    this.m_run2_Offset = _run1_maxOffset;
                    this._bmECObject.SetDoubleValue("RUN2_OFFSET", this.m_run2_Offset);
                }
                if (this.m_run2_Length < _run1_minLength)
                {
                    this.m_run2_Length = _run1_minLength;
                    this._bmECObject.SetDoubleValue("RUN2_LENGTH", this.m_run2_Length);
                }
                if (this.m_run2_Length > _run1_maxLength)
                {
                    this.m_run2_Length = _run1_maxLength;
                    this._bmECObject.SetDoubleValue("RUN2_LENGTH", this.m_run2_Length);
                }

                if (this.m_crotch_Length < _minCrotch)
                {
                    this.m_crotch_Length = _minCrotch;
                    this._bmECObject.SetDoubleValue("CROTCH_LENGTH", this.m_crotch_Length);
                }
                if (this.m_crotch_Length > _maxCrotch)
                {
                    this.m_crotch_Length = _maxCrotch;
                    this._bmECObject.SetDoubleValue("CROTCH_LENGTH", this.m_crotch_Length);
                }
            }
            else if (_manufacturer == "LINDAB")
            {
                /* We always reset theses values for the Lindab branch. */
                if (this.m_bullHead == true)
                {
                    // Set_Lindab_Type overwrites the angles, offsets, lengths and crotch
                    // regardless of the stored values.
                    this.Set_Lindab_Type(1);
                     
                }
                else
                {
                    this.Set_Lindab_Type(0);
                }              

                // Only the stored properties are rounded to two decimals, while the fields keep
                // full precision for the geometry. For example, 11.2132 is stored as 11.21 but
                // drawn as 11.2132.
                this._bmECObject.SetDoubleValue("RUN1_OFFSET", Math.Round(this.m_run1_Offset, 2));
                this._bmECObject.SetDoubleValue("RUN1_LENGTH", Math.Round(this.m_run1_Length, 2));
                this._bmECObject.SetDoubleValue("RUN2_OFFSET", Math.Round(this.m_run2_Offset, 2));
                this._bmECObject.SetDoubleValue("RUN2_LENGTH", Math.Round(this.m_run2_Length, 2));
                this._bmECObject.SetDoubleValue("CROTCH_LENGTH", Math.Round(this.m_crotch_Length, 2)); 
            }           
        }
      
        /// <summary>
        /// Raises height and width to the low limit, then sets the height 0.01 below the width
        /// whenever it is not already smaller. For example, height 12 and width 12 become 11.99 and
        /// 12.
        /// </summary>
        private void checkMainDim(double dLowLimit)
        {
            if (this.m_main_Height < dLowLimit)
            {


                this.m_main_Height = dLowLimit;
                this._bmECObject.SetDoubleValue("MAIN_HEIGHT", this.m_main_Height);
                
            }
            if (this.m_main_Width < dLowLimit)
            {
                this.m_main_Width = dLowLimit;
                this._bmECObject.SetDoubleValue("MAIN_WIDTH", this.m_main_Width);
            }
            if (this.m_main_Height >= this.m_main_Width)
            {
                /* 
                 * A oval to round transition that is tall is
                 * the same as a round to oval transition.
                 */
                this.m_main_Height = this.m_main_Width - .01;
                this._bmECObject.SetDoubleValue("MAIN_HEIGHT", this.m_main_Height);
             }
        }

        //
        // Private methods
        //
        private void Set_Lindab_Type(int iCase)
        {
            /* Case = 0 is a 45 degree branch.  Case =1 is a bullhead tee (90 deg branch). */

            if (iCase == 0)
            {
              this.m_run1_Angle = 45;
              this.m_run2_Angle = 45;

              // Branch case, with W the main width: corner A = 0.20711W and factor f = 0.35355, so
              // length = C + fW + A, offset = C + fW and crotch = A + W/(4f), about 0.9142W. For W
              // = 20: A = 4.1422, offset = C + 7.0711, length = C + 11.2132 and crotch = 18.2843,
              // where C is the converted correction term.
              double _MaxA = 0.20711 * this.m_main_Width;			                      /* Tan 22.5 * Wid */

              double _ldbFactor = Math.Sqrt(2) * 0.25;                                        /* Constant (=  0.35355) */					
	          double _CorrectionFactor = HvacUtil.ConvertValue(Math.Sqrt(2) * 2.0);           /* Length correction factor. */


              /* The fixed required lenth of the branch. */
              double _fixedLength = _CorrectionFactor + (_ldbFactor * this.m_main_Width) + _MaxA;

              /* The offset is the fixed branch length minus the corner dimension. */
              this.m_run1_Offset = _fixedLength - _MaxA;
              this.m_run2_Offset = _fixedLength - _MaxA;

              /* The length matches the offset for this particular fitting. */
              this.m_run1_Length = _fixedLength;
              this.m_run2_Length = _fixedLength;


              /* The crotch is always the width/2 + some factor (Factor = 2*(CornerFactor) */
              double _factor = _ldbFactor * 2.0;
              this.m_crotch_Length = _MaxA + (this.m_main_Width * 0.5 / _factor);
            }
            else
            {
                this.m_run1_Angle =90;
                this.m_run2_Angle = 90;

                // Bullhead case: the run2 length and offset exceed run1's by half the diameter
                // difference, so diameters 10 and 6 add 2 to each. The crotch equals the run1
                // diameter.
                this.m_run1_Length = 0.5*this.m_run1_Diameter + HvacUtil.ConvertValue(6 );
                this.m_run2_Length = this.m_run1_Length + (this.m_run1_Diameter - this.m_run2_Diameter) * 0.5;

                this.m_run1_Offset = 0.5 * this.m_main_Width + HvacUtil.ConvertValue(6.0); 
                this.m_run2_Offset =this.m_run1_Offset + (this.m_run1_Diameter - this.m_run2_Diameter) * 0.5; 

                this.m_crotch_Length = this.m_run1_Diameter;

            }
        }
    }
}
