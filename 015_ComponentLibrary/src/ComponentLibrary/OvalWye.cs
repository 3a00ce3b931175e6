/*
 * Builds an oval HVAC duct fitting with one main port and two run ports, either as a hard wye or
 * bullhead tee made by Oval_Wye_Geometry or as the legacy pair of radius bends with optional
 * straight extensions. Setup is the entry point: it runs setFittingDefaults to read, clamp and
 * write back the stored properties, and when imperialFlag is set it lets GetLindabValues fill
 * manufacturer, device code and description properties. Setup then places the three ports in a
 * local frame and rebuilds the placement points. Create3DElements calls Setup before building the
 * body, insulation, end preparations and centerlines. The legacy geometry also depends on the
 * tangent points that setFittingDefaults stores in the point arrays.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {

    //
    // OvalWye generates a sheetmetal oval wye, hard wye and oval bullhead tee. IT GENERATES A HARD OVAL WYE BY DEFAULT.
    // hard wye has both runs specify offset and length whereas a bullhead tee has an offset specified and run Angle is 90 deg.
    // Any other OVAL_WYE_TYPE uses the legacy geometry, driven by ANGLE1, ANGLE2, CENTERLINE_OFFSET, RADIUS and the design lengths.
    //
    // The manufacturer catalog is only accessed when it is imperial units and Lindab Singlewall|Doublewall are selected.
    // Lindab Safe fittings are not taken from the catalog.
    // For Lindab the run offsets, lengths and crotch length are computed for a 45 degree wye or a 90 degree bullhead tee.
    
    //                                 .      
    //                                 |
    //                                 m----r1
    //                                  \   
    //                                   \
    //                                    r2
   
    public class OvalWye : HvacComponent
        {
        private bool m_initialized;        //set to true once initialized (at least once)

        /// <summary>
        /// Legacy bend sweep angles in degrees, clamped to 15 to 90 in setFittingDefaults; Setup
        /// replaces them with the run angles when m_hardWye is set.
        /// </summary>
        private double m_angle1;
        private double m_angle2;
        /// <summary>
        /// Z shift applied to the branch bend center in the legacy geometry; setFittingDefaults
        /// keeps it within half the height difference of main and branch, and sets it to 0 when
        /// either width or height matches the main.
        /// </summary>
        private double m_centerLine_Offset;
        /// <summary>
        /// Straight design lengths added after the main-to-run1 and main-to-run2 bends in the
        /// legacy geometry; a value of 0 or less skips the straight section, and setFittingDefaults
        /// may raise them so the runs clear the other bend.
        /// </summary>
        private double m_CTR_M_R1;
        private double m_CTR_M_R2;
        private double m_main_Height;
        private double m_main_Width;
        /// <summary>
        /// Legacy bend centerline radius; setFittingDefaults keeps it above half the main height,
        /// e.g. a main height of 6 and a stored radius of 3 gives 3.1.
        /// </summary>
        private double m_radius;
        private double m_run1_Height;
        private double m_run1_Width;
        private double m_run2_Height;
        private double m_run2_Width;
        /// <summary>
        /// Outer radii of the main and branch bends, the radius plus half the section height, set
        /// only in the legacy branch of setFittingDefaults and used to test where the two outer
        /// arcs meet.
        /// </summary>
        private double m_main_ORad;
        private double m_branch_ORad;

        //
        // for 8.11.7.0 and later
        //
        //
        private bool m_hardWye;         //if the fitting is hard ( eg with offsets and lengths) orference variable, no storage needed
        /// <summary>
        /// Set only for OVAL_WYE_TYPE BULLHEAD, which also sets m_hardWye and fixes both run angles
        /// at 90 degrees.
        /// </summary>
        private bool m_bullHead;           // if the fitting is hard bullhead with a run1 port of 90 degrees
        //
        private double m_run1_Angle;      //inference variable, no storage needed
        /// <summary>
        /// In the hard path these come either from the RUN1 and RUN2 properties clamped by
        /// setFittingDefaults or from Set_Lindab_Type.
        /// </summary>
        private double m_run1_Offset;        //member variable must be stored in MVEC. 
        private double m_run1_Length;       //member variable must be stored in MVEC.
        private double m_run2_Angle;      //inference variable, no storage needed
        private double m_run2_Offset;        //member variable must be stored in MVEC.
        private double m_run2_Length;       //member variable must be stored in MVEC.
        /// <summary>
        /// User values are clamped between half and one and a half run1 widths; Set_Lindab_Type
        /// computes it otherwise.
        /// </summary>
        private double m_crotch_Length;     //member variable must be stored in MVEC if imperial manufactured geometry has been disabled
        //
        //
        private DPoint3d[] m_mainPts = new DPoint3d[3];
        /// <summary>
        /// m_mainPts above and this array each hold three points in the XZ plane: the inner arc
        /// point, the outer arc point, and the outer point pushed two main heights along the run;
        /// setFittingDefaults fills them only for the legacy geometry.
        /// </summary>
        private DPoint3d[] m_branchPts = new DPoint3d[3];
        /// <summary>
        /// Index 0 holds where the two outer arcs meet; indexes 1 and 2 hold line intersections
        /// used to size the design lengths.
        /// </summary>
        private DPoint3d[] m_secPts = new DPoint3d[3];
        /// <summary>
        /// Index 0 is the main bend center (0,0,radius) and index 1 the branch bend center
        /// (0,0,offset minus radius).
        /// </summary>
        private DPoint3d[] m_centerPts = new DPoint3d[2];

        //inputs
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort1;
        protected OvalGasPort runPort2;


        /// <summary>
        /// Creates the three oval ports with IDs 1 to 3 and adds them to _ports in main, run,
        /// branch order; Setup relies on that order when it reads _ports back by index.
        /// </summary>
        public OvalWye()
            {
            _discipline = 0;        // HVAC

            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort1 = new OvalGasPort();
            runPort1.ID = 2;
            runPort1.Name = "RUN_PORT";
            runPort2 = new OvalGasPort();
            runPort2.ID = 3;
            runPort2.Name = "BRANCH_PORT";
            _ports.Add(mainPort);   // _ports of base class
            _ports.Add(runPort1);
            _ports.Add(runPort2);
            }

        /// <summary>
        /// Aligns COMPONENT_TYPE with the current spec name: a manufacturer spec containing
        /// doublewall forces DOUBLEWALL_ONE unless the type already contains double, and singlewall
        /// likewise forces SINGLEWALL. Any other spec leaves the type alone. It reads
        /// api.CurrentSpecName, so GetLindabValues stores the spec there before calling it.
        /// </summary>
        private void checkContructionConfiguration()
            {
            BMECApi api = BMECApi.Instance;
            string constructionConfiguration = api.CurrentSpecName;

            if (constructionConfiguration.ToLower().Contains("lindab"))
                {
                if (constructionConfiguration.ToLower().Contains("doublewall"))
                    {
                    string ctype = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!ctype.ToLower().Contains("double"))
                        {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                        }
                    }
                else if (constructionConfiguration.ToLower().Contains("singlewall"))
                    {
                    string ctype = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!ctype.ToLower().Contains("single"))
                        {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                        }
                    }
                
                }

            }

        /// <summary>
        /// Gives all three ports the HVAC_MALE_END preparation with length 2.0; called only for the
        /// single and double wall specs handled in GetLindabValues.
        /// </summary>
        private void SetEndprepValues()
            {

            mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2.0;
            runPort1.EndPreparation = "HVAC_MALE_END";
            runPort1.EndPreparationLength = 2.0;
            runPort2.EndPreparation = "HVAC_MALE_END";
            runPort2.EndPreparationLength = 2.0;

            }
        /// <summary>
        /// Fills MANUFACTURER, DEVICE_TYPE_CODE and DESCRIPTION from the spec and the current
        /// sizes. The spec comes from the SPECIFICATION property, or from the api's current spec
        /// when that property is empty; a non-empty property is pushed into api.CurrentSpecName,
        /// which is shared beyond this component. A null property stops here with nothing changed.
        /// </summary>
        private void GetLindabValues()
            {
            string spec = "";
           
            BMECApi api = BMECApi.Instance;
            spec = this.GetPropertyAsString("SPECIFICATION", false);
            if (spec == null)
                {
                return;
                }
            if (spec != "")
                {
                // Must happen before checkContructionConfiguration, which reads the spec back from
                // the api.
                api.CurrentSpecName = spec;
                }
            else
                {
                spec = api.CurrentSpecName;
                }
            this.checkContructionConfiguration();
            // Only the single wall and double wall variants produce codes; a spec matching neither
            // clears the three properties in the else branch below.
            if ((spec.ToLower().Contains("lindab-singlewall")) || (spec.ToLower().Contains("lindab-doublewall")))
                {
                // For a safe spec none of the three properties are written here, so the values
                // already stored stay as they are.
                if (!spec.ToLower().Contains("safe"))   // only if not a safe fitting
                    {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", spec);
                    double wallthickness = this.GetWallThickness();
                    // Bullhead codes start FOBHT or FORBHT and wye codes FOY or FORY; the R forms
                    // are used when either run width differs from the main width, and heights are
                    // not compared.
                    if (m_bullHead)
                        {
                        if ((m_main_Width != m_run1_Width) || (m_main_Width != m_run2_Width))
                            {
                            if (wallthickness != 0)
                                {
                                // For example a reducing bullhead with main 14x8, runs 12x8 and
                                // 10x6 and wall thickness 1 gives FORBHTI-14-8-12-8-10-6-1.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORBHTI-" + m_main_Width.ToString() + "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                    + "-" + m_run1_Height.ToString() + "-" + m_run2_Width.ToString()
                                    + "-" + m_run2_Height.ToString()+ "-" + wallthickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Reducing diverted flow oval bullhead tee");
                                }
                            else
                                {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORBHT-" + m_main_Width.ToString() + "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                    + "-" + m_run1_Height.ToString() + "-" + m_run2_Width.ToString()
                                    + "-" + m_run2_Height.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Reducing diverted flow oval bullhead tee");

                                }
                            }
                        else
                            {
                            if (wallthickness != 0)
                                {
                                // Non-reducing bullhead codes carry only the main size, since both
                                // run widths equal the main width here.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOBHTI-" + m_main_Width.ToString()+ "-" +
                                    m_main_Height.ToString() +"-" + wallthickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Diverted flow oval to round bullhead tee");
                                }
                            else
                                {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOBHT-" + m_main_Width.ToString() + "-" + m_main_Height.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Diverted flow oval to round bullhead tee");
                                }
                            }


                        }
                    else
                        {
                        if ((m_main_Width != m_run1_Width) || (m_main_Width != m_run2_Width))
                            {
                            if (wallthickness != 0)
                                {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORYI-" + m_main_Width.ToString() + "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                    + "-" + m_run1_Height.ToString() + "-" + m_run2_Width.ToString()
                                    + "-" + m_run2_Height.ToString() + "-" + wallthickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double Wall 45° hard reducing oval wye branch");
                                }
                            else
                                {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORY-" + m_main_Width.ToString() + "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                    + "-" + m_run1_Height.ToString()  + "-" + m_run2_Width.ToString()
                                    + "-" + m_run2_Height.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° hard reducing oval wye branch");

                                }

                            }
                        else
                            {
                            if (wallthickness != 0)
                                {
                                // The equal-width wye code lists the main and run1 sizes; run2 is
                                // left out because its width equals the main width here.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOYI-" + m_main_Width.ToString()+ "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                     + "-" + m_run1_Height.ToString() + "-" + wallthickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double Wall 45° hard oval wye branch");
                                }
                            else
                                {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOY-" + m_main_Width.ToString() + "-" +
                                    m_main_Height.ToString() + "-" + m_run1_Width.ToString()
                                     + "-" + m_run1_Height.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° hard oval wye branch");


                                }
                            }
                        }
                    // setFittingDefaults reads MANUFACTURER on the next Setup and compares it,
                    // upper-cased, to decide whether Set_Lindab_Type values replace the user
                    // offsets.
                    _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
              
                    
                    return;
                    }
                }
            else
                {
                // Reached for any spec that is not one of the two variants, so a component moved
                // off those specs loses its manufacturer data and returns to user-entered offsets
                // on the next Setup.
                _bmECObject.SetStringValue("MANUFACTURER", "");
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                _bmECObject.SetStringValue("DESCRIPTION", "");
                }
             
            }

        /// <summary>
        /// Refreshes the fields and port geometry from the stored properties. Ports are placed in a
        /// local frame with the main port at the origin, and the placement points are rebuilt from
        /// the ports on every call.
        /// </summary>
        public override void Setup()
            {
            if (!m_initialized)
                {
                 
                m_initialized = true;
                }

            base.Setup();   // the _ports is setup in the base.Setup, so do this first

            mainPort = _ports[0] as OvalGasPort;
            // When base.Setup leaves fewer than three ports, runPort1 and runPort2 keep their
            // previous references.
            if (_ports.Count == 3)
                {
                runPort1 = _ports[1] as OvalGasPort;
                runPort2 = _ports[2] as OvalGasPort;
                }
            // Defaults run before port placement because they clamp the sizes, angles and lengths
            // that placement uses; GetLindabValues runs after them and so builds its codes from
            // the clamped widths.
            setFittingDefaults();
            if (imperialFlag)
                {
                GetLindabValues();
                }
            if (mainPort != null)
                {
                // The main port is always the origin of the local frame, facing -X with +Z as its
                // orientation.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1.0);   //z axis
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0, 0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
                }
              
            BMCursor cursor = new BMCursor();

            // angle starts from the legacy ANGLE1 and is replaced below by the run1 angle for hard
            // fittings, 45 or 90 degrees.
            double angle = m_angle1 * Math.PI / 180.0;
            double cosa = Math.Cos(angle);
            double sina = Math.Sin(angle);


            if (m_hardWye)
                {
                angle = m_run1_Angle * Math.PI / 180.0;
                }

            // Legacy run1 end: the bend end (R sin a, R - R cos a) plus the straight length L1
            // along the run direction. E.g. R 10, a 90 and L1 5 give (10, 0, 15).
            double X = m_radius * Math.Sin(angle) + m_CTR_M_R1 * Math.Cos(angle);
            double Y = 0.0;
            double Z = m_radius - m_radius * Math.Cos(angle) + m_CTR_M_R1 * Math.Sin(angle);
            if (m_hardWye)
                {
                // Hard fittings ignore the bend formula: run1 sits at (RUN1_LENGTH, RUN1_OFFSET,
                // 0) in the XY plane and the cursor is yawed by the run angle.
                angle = m_run1_Angle * Math.PI / 180.0;
                X = m_run1_Length;
                Y = m_run1_Offset;
                Z = 0.0;
                cursor.Rotate(BMdCursorDirection.Yaw, angle);   // Yaw is +ve y
                }
            else
                {
                // Legacy run1 rolls by the negative angle, while run2 below rolls by the positive
                // angle for the mirrored side.
                cursor.Rotate(BMdCursorDirection.Roll, -angle); // Polarity is Z to X
                }

            DVector3d direction;
            DVector3d orientation;


            // Column 0 of the cursor matrix becomes the port direction and column 2 its
            // orientation; both are normalized before use.
            direction = cursor.Orientation.GetColumn(0);
            orientation = cursor.Orientation.GetColumn(2);
            orientation.NormalizeInPlace();
            direction.NormalizeInPlace();
            if (runPort1 != null)
                {
                runPort1.Location = DPoint3d.FromXYZ(X, Y, Z);
                runPort1.Orientation = orientation;
                runPort1.Direction = direction;
                runPort1.Height = m_run1_Height;
                runPort1.Width = m_run1_Width;
                }

            // A fresh cursor, so the run1 rotation does not carry over into run2.
            cursor = new BMCursor();

            angle = m_angle2 * Math.PI / 180.0;
            cosa = Math.Cos(angle);
            sina = Math.Sin(angle);


            if (m_hardWye)
                {
                angle = m_run2_Angle * Math.PI / 180.0;
                }

            // Legacy run2 mirrors run1 toward -Z and adds the centerline offset: Z = -R + R cos a
            // + offset - L2 sin a. E.g. R 10, a 90, offset 0 and L2 5 give (10, 0, -15).
            X = m_radius * Math.Sin(angle) + m_CTR_M_R2 * Math.Cos(angle);
            Y = 0.0;
            Z = -m_radius + m_radius * Math.Cos(angle) + m_centerLine_Offset - m_CTR_M_R2 * Math.Sin(angle);
            if (m_hardWye)
                {
                // Hard run2 uses its own length and offset with the yaw reversed; Y takes
                // RUN2_OFFSET with the same sign as run1.
                X = m_run2_Length;
                Y = m_run2_Offset;
                Z = 0.0;
                cursor.Rotate(BMdCursorDirection.Yaw, -angle);   // Yaw is +ve y
                }
            else
                {
                cursor.Rotate(BMdCursorDirection.Roll, angle);   // Polarity is Z to X
                }
            direction = cursor.Orientation.GetColumn(0);
            orientation = cursor.Orientation.GetColumn(2);
            orientation.NormalizeInPlace();
            direction.NormalizeInPlace();
            if (runPort2 != null)
                {
                runPort2.Location = DPoint3d.FromXYZ(X, Y, Z);
                runPort2.Orientation = orientation;
                runPort2.Direction = direction;
                runPort2.Height = m_run2_Height;
                runPort2.Width = m_run2_Width;
                }
            // Placement points are rebuilt from scratch each call, one per non-null port in main,
            // run1, run2 order.
            _placementPoints.Clear();
            if (mainPort != null)
                {
                PlacementPoint pp = new PlacementPoint(mainPort);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }
            if (runPort1 != null)
                {
                PlacementPoint pp = new PlacementPoint(runPort1);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }
            if (runPort2 != null)
                {
                PlacementPoint pp = new PlacementPoint(runPort2);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }

            }// setup
        

        /// <summary>
        /// Builds the fitting body, then insulation when a thickness is set, the end preparations
        /// and optionally centerlines, all in one list. Setup runs first so the fields and port
        /// locations match the stored properties.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            surfaceArea = 0.0;
            List<ElementHolder> ehList = new List<ElementHolder>();
            
            Setup();

         
            if (m_hardWye)     // manufactured geometry
                {
                
                // Hard and bullhead bodies come from Oval_Wye_Geometry, fed the three sections and
                // the run angles, lengths, offsets and crotch length; wall thickness 0 gives the
                // bare body, while CreateInsulation passes the insulation thickness instead.
                Oval_Wye_Geometry test = new Oval_Wye_Geometry(m_main_Width, m_main_Height,
                       m_run1_Width, m_run1_Height, m_run2_Width, m_run2_Height);
                // Calculate_Points fills this 21-point array, which Create_Oval_Wye_Body then
                // turns into elements.
                DPoint3d[] pts = new DPoint3d[21];
                double wallThickness = 0.0;
                // The geometry takes the bullhead flag as an int, 1 for bullhead and 0 for wye.
                int bullHead = 0;
                if (m_bullHead)
                    {
                    bullHead = 1;
                    }

                test.Set_Wye_Properties(m_run1_Angle, m_run1_Length, m_run1_Offset, m_run2_Angle, m_run2_Length, m_run2_Offset, m_crotch_Length);
                test.Calculate_Points(ref pts, bullHead, wallThickness);
                ehList.AddRange(test.Create_Oval_Wye_Body(ref pts));
                // Surface area comes from the geometry object here; the legacy path below takes it
                // from the gathered element instead.
                CalculateOutsideSurfaceArea(test.m_SurfaceArea);
                }
            else        // the legacy straight wyes and tees
                {


                // The bend end data puts the width into Depth and the height into Width; the
                // straight extensions below set them the other way round.
                BMechEndData rectData = new BMechEndData();
                rectData.Depth = m_main_Width;
                rectData.Width = m_main_Height;
                rectData.Shape = BMdEndShape.Oval;

                BMechEndData rectData2 = new BMechEndData();
                rectData2.Depth = m_run2_Width;
                rectData2.Width = m_run2_Height;
                rectData2.Shape = BMdEndShape.Oval;

                // Origin is the main inner tangent point computed by setFittingDefaults, so this
                // path depends on that method having run in Setup.
                DPoint3d origin = m_mainPts[0];

                BMGatheredElement ge = _app.CreateGatheredElement();
                ge.isHVAC = true;
                ge.Cursor.Initialize();
                ge.Cursor.Location = DPoint3d.Zero;

                DPoint3d normal = DPoint3d.FromXYZ(0, 1, 0);
                // Main bend: radius m_radius swept by -ANGLE1 about the +Y normal from the local
                // origin.
                ge.AddRadiusBend(rectData, m_radius, -m_angle1, normal, BMdComponentType.Connector, BMdGraphicsType.Normal);
                ge.SaveBodySet(origin, 0);

                ge.Cursor.Initialize();

                // Branch solids are shifted 0.001 along X unless the branch section matches the
                // main in both width and height within 0.001.
                double dOffset = 0.001;
                if ((Math.Abs(m_main_Width - m_run2_Width) < 0.001) && (Math.Abs(m_main_Height - m_run2_Height) < 0.001))
                    {
                    dOffset = 0.0;
                    }

                // How far the branch inner and outer tangent points lie beyond the main outer arc,
                // measured from the main bend center; a positive value means that point reaches
                // past the main bend.
                double dumpLength = m_branchPts[0].Distance(ref m_centerPts[0]) - m_main_ORad;
                double dumpLength2 = m_branchPts[1].Distance(ref m_centerPts[0]) - m_main_ORad;
                double wdiff = Math.Abs(m_main_Width - m_run2_Width);
                double hdiff = Math.Abs(m_main_Height - m_run2_Height);

                // The branch bend is drawn when either tangent point clears the main arc or when
                // width or height matches the main; otherwise only the main bend and the
                // extensions are built.
                if ((dumpLength > 0.0) || (dumpLength2 > 0.0) || (wdiff < 0.001) || (hdiff < 0.001))
                    {
                    DPoint3d origin2 = m_branchPts[0];
                    origin2.X = origin2.X + dOffset;
                    // The branch bend starts on the Z axis at the centerline offset and sweeps by
                    // +ANGLE2, opposite to the main bend.
                    ge.Cursor.Location = DPoint3d.FromXYZ(dOffset, 0, m_centerLine_Offset);
                    normal = DPoint3d.FromXYZ(0, 1, 0);
                    ge.AddRadiusBend(rectData2, m_radius, m_angle2, normal, BMdComponentType.Connector, BMdGraphicsType.Normal);
                    ge.SaveBodySet(origin2, 0);

                    }



                // Straight main-to-run1 extension, skipped when the design length is 0 or less.
                if (m_CTR_M_R1 > 0.0)
                    {
                    rectData.Depth = m_main_Height;
                    rectData.Width = m_main_Width;

                    ge.Cursor.Initialize();

                    // The cursor goes to the main bend end, (R sin a1, R - R cos a1), and is
                    // rolled to the run direction before the surface is added.
                    double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle1));
                    double Z = m_radius - m_radius * Math.Cos(Angle.DegreesToRadians(m_angle1));
                    ge.Cursor.Location = DPoint3d.FromXYZ(X, 0, Z);

                    ge.Cursor.Rotate(BMdCursorDirection.Roll, Angle.DegreesToRadians(-m_angle1));  // Polarity is Z to X

                    ge.AddSurface(rectData, rectData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Connector, m_CTR_M_R1);
                    // This replaces the run1 location Setup computed with the cursor location
                    // after the surface.
                    runPort1.Location = ge.Cursor.Location;   // location 1 is hidden by the addsurface

                    // get it Back to the origin
                    origin.X = m_mainPts[0].X + (m_CTR_M_R1 * Math.Cos(Angle.DegreesToRadians(m_angle1)));
                    origin.Z = m_mainPts[0].Z + (m_CTR_M_R1 * Math.Sin(Angle.DegreesToRadians(m_angle1)));
                    // The body origin is the main inner tangent point moved by L1 along (cos a1,
                    // sin a1), the run direction.
                    ge.SaveBodySet(origin, 0);


                    }

                // Straight main-to-run2 extension: the cursor starts at the branch bend end,
                // including the centerline offset and dOffset, and rolls by +ANGLE2.
                if (m_CTR_M_R2 > 0.0)
                    {
                    rectData2.Depth = m_run2_Height;
                    rectData2.Width = m_run2_Width;

                    ge.Cursor.Initialize();

                    double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle2)) + dOffset;
                    double Z = -m_radius + m_radius * Math.Cos(Angle.DegreesToRadians(m_angle2)) + m_centerLine_Offset;
                    ge.Cursor.Location = DPoint3d.FromXYZ(X, 0, Z);

                    ge.Cursor.Rotate(BMdCursorDirection.Roll, Angle.DegreesToRadians(m_angle2));

                    ge.AddSurface(rectData2, rectData2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Connector, m_CTR_M_R2);
                    runPort2.Location = ge.Cursor.Location;   // location 1 is hidden by the addsurface


                    // get it Back to the origin
                    origin.X = m_branchPts[0].X + (m_CTR_M_R2 * Math.Cos(Angle.DegreesToRadians(m_angle2))) + dOffset;
                    // The origin moves from the branch inner tangent point by L2 along (cos a2,
                    // -sin a2), plus dOffset in X.
                    origin.Z = m_branchPts[0].Z - (m_CTR_M_R2 * Math.Sin(Angle.DegreesToRadians(m_angle2)));
                    ge.SaveBodySet(origin, 0);
                    }


                // All saved body sets go into one element, whose surface area feeds
                // CalculateOutsideSurfaceArea.
                ehList.Add(ge.Create());
                CalculateOutsideSurfaceArea(ge.SurfaceArea);
                }
            SetTypeAndSymbology(ref ehList, BMdGraphicsType.Normal);
            // Insulation is built only for a nonzero thickness, and a null list from
            // CreateInsulation is skipped.
            if (this._insulationThickness != 0.0)
                {
                List<ElementHolder> insulationList = CreateInsulation();
                if (insulationList != null)
                    {
                    ehList.AddRange(insulationList);
                    }
                }
            ehList.AddRange(this.CreateHvacEndPreps());
            // Centerlines use the port locations left by Setup and by the extension steps above.
            if (this._addcenterline)
                {
                ehList.AddRange(CreateCenterLine());
                }
          
            return ehList;
            }// Create 3dElements

        /// <summary>
        /// Builds the insulation shell with the same two paths as Create3DElements, grown by the
        /// insulation thickness; it reads the fields Setup leaves, which Create3DElements sets up
        /// before calling it.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {

            List<ElementHolder> insulationList = new List<ElementHolder>();
         
            if (m_hardWye)  // manufactured oval geometry
                {
                Oval_Wye_Geometry test = new Oval_Wye_Geometry(m_main_Width, m_main_Height,
                       m_run1_Width, m_run1_Height, m_run2_Width, m_run2_Height);
                DPoint3d[] pts = new DPoint3d[21];
                // Passing the insulation thickness as wall thickness makes Oval_Wye_Geometry
                // produce the grown outer shell.
                double wallThickness = this._insulationThickness;
                int bullHead = 0;
                if (m_bullHead)
                    {
                    bullHead = 1;
                    }
                test.Set_Wye_Properties(m_run1_Angle, m_run1_Length, m_run1_Offset, m_run2_Angle, m_run2_Length, m_run2_Offset, m_crotch_Length);
                test.Calculate_Points(ref pts, bullHead, wallThickness);
                insulationList.AddRange(test.Create_Oval_Wye_Body(ref pts));
                
                }
            else    // insulation geometry for legacy geometry - does not work for hard wyes
                {
                BMechEndData rectData = new BMechEndData();
                // Each section grows by twice the thickness, one per side; e.g. main 12 x 8 with
                // thickness 1 becomes 14 x 10.
                rectData.Depth = m_main_Width + this._insulationThickness * 2;
                rectData.Width = m_main_Height + _insulationThickness * 2;
                rectData.Shape = BMdEndShape.Oval;

                BMechEndData rectData2 = new BMechEndData();
                rectData2.Depth = m_run2_Width + _insulationThickness * 2;
                rectData2.Width = m_run2_Height + _insulationThickness * 2;
                rectData2.Shape = BMdEndShape.Oval;

                DPoint3d origin = m_mainPts[0];

                BMGatheredElement ge = _app.CreateGatheredElement();
                ge.isHVAC = true;
                ge.Cursor.Initialize();
                ge.Cursor.Location = DPoint3d.Zero;

                DPoint3d normal = DPoint3d.FromXYZ(0, 1, 0);
                ge.AddRadiusBend(rectData, m_radius, -m_angle1, normal, BMdComponentType.Connector, BMdGraphicsType.Normal);
                ge.SaveBodySet(origin, 0);

                ge.Cursor.Initialize();

                double dOffset = 0.001;
                if ((Math.Abs(m_main_Width - m_run2_Width) < 0.001) && (Math.Abs(m_main_Height - m_run2_Height) < 0.001))
                    {
                    dOffset = 0.0;
                    }
                // Shifts that move the body origins outward by the thickness, t sin a and t cos a
                // for each bend angle. E.g. t 1 and ANGLE1 90 give normalOffset 1 and
                // MainTangentOffset about 0.
                double normalOffset = _insulationThickness * Math.Sin(Angle.DegreesToRadians(m_angle1));
                double MainTangentOffset = _insulationThickness * Math.Cos(Angle.DegreesToRadians(m_angle1));
                double normalOffset1 = _insulationThickness * Math.Sin(Angle.DegreesToRadians(m_angle2));
                double TanagentOffset1 = _insulationThickness * Math.Cos(Angle.DegreesToRadians(m_angle2));

                 double dumpLength = m_branchPts[0].Distance(ref m_centerPts[0]) - m_main_ORad;
                double dumpLength2 = m_branchPts[1].Distance(ref m_centerPts[0]) - m_main_ORad;
                double wdiff = Math.Abs(m_main_Width - m_run2_Width);
                double hdiff = Math.Abs(m_main_Height - m_run2_Height);

                if ((dumpLength > 0.0) || (dumpLength2 > 0.0) || (wdiff < 0.001) || (hdiff < 0.001))
                    {

                    DPoint3d origin2 = m_branchPts[0];
                    // The branch origin moves back by t sin a2 in X and down by t cos a2 in Z.
                    origin2.X = origin2.X + dOffset - normalOffset1;
                    origin2.Z = origin2.Z - TanagentOffset1;

                    ge.Cursor.Location = DPoint3d.FromXYZ(dOffset, 0, m_centerLine_Offset);
                    normal = DPoint3d.FromXYZ(0, 1, 0);
                    ge.AddRadiusBend(rectData2, m_radius, m_angle2, normal, BMdComponentType.Connector, BMdGraphicsType.Normal);
                    ge.SaveBodySet(origin2, 0);

                    }



                if (m_CTR_M_R1 > 0.0)
                    {

                    rectData.Depth = m_main_Height + _insulationThickness * 2;
                    rectData.Width = m_main_Width + _insulationThickness * 2;

                    ge.Cursor.Initialize();

                    double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle1));
                    double Z = m_radius - m_radius * Math.Cos(Angle.DegreesToRadians(m_angle1));
                    ge.Cursor.Location = DPoint3d.FromXYZ(X, 0, Z);

                    ge.Cursor.Rotate(BMdCursorDirection.Roll, Angle.DegreesToRadians(-m_angle1));  // Polarity is Z to X

                    ge.AddSurface(rectData, rectData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Connector, m_CTR_M_R1);
                    // As in Create3DElements, the run1 location is replaced by the cursor location
                    // after the surface.
                    runPort1.Location = ge.Cursor.Location;   // location 1 is hidden by the addsurface

                    // get it Back to the origin
                    origin.X = m_mainPts[0].X + (m_CTR_M_R1 * Math.Cos(Angle.DegreesToRadians(m_angle1))) - normalOffset;
                    // The main extension origin also shifts by -t sin a1 in X and +t cos a1 in Z.
                    origin.Z = m_mainPts[0].Z + (m_CTR_M_R1 * Math.Sin(Angle.DegreesToRadians(m_angle1))) + MainTangentOffset;
                    ge.SaveBodySet(origin, 0);

                    }

                if (m_CTR_M_R2 > 0.0)
                    {
                    rectData2.Depth = m_run2_Height + _insulationThickness * 2;
                    rectData2.Width = m_run2_Width + _insulationThickness * 2;

                    ge.Cursor.Initialize();

                    double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle2)) + dOffset;
                    double Z = -m_radius + m_radius * Math.Cos(Angle.DegreesToRadians(m_angle2)) + m_centerLine_Offset;
                    ge.Cursor.Location = DPoint3d.FromXYZ(X, 0, Z);

                    ge.Cursor.Rotate(BMdCursorDirection.Roll, Angle.DegreesToRadians(m_angle2));  // Polarity is Z to X

                    ge.AddSurface(rectData2, rectData2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Connector, m_CTR_M_R2);
                    runPort2.Location = ge.Cursor.Location;   // location 1 is hidden by the addsurface


                    // get it Back to the origin
                    origin.X = m_branchPts[0].X + (m_CTR_M_R2 * Math.Cos(Angle.DegreesToRadians(m_angle2))) + dOffset - normalOffset1;
                    // The branch extension origin shifts by -t sin a2 in X and -t cos a2 in Z, the
                    // mirror of the main shift.
                    origin.Z = m_branchPts[0].Z - (m_CTR_M_R2 * Math.Sin(Angle.DegreesToRadians(m_angle2))) - TanagentOffset1;
                    ge.SaveBodySet(origin, 0);
                    }

                insulationList.Add(ge.Create());
                }
            // Insulation elements get the Insulation graphics type.
            if (insulationList != null)
                {
                SetTypeAndSymbology(ref insulationList, BMdGraphicsType.Insulation);
                }
            

          

            return insulationList;
            }// Create3DInsulation
      
        /// <summary>
        /// Draws centerline elements and marks them with the Line graphics type. Hard fittings get
        /// three lines through a knee point on the X axis; legacy fittings get an arc per bend plus
        /// a line per straight extension.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> ehList = new List<ElementHolder>();
            

            if (m_hardWye)  // the Oval geometry
       
                {
                // Knee distance from the main port: 0.25 of the run1 width for a bullhead, 0.20711
                // of the main width for a wye, the same factor Set_Lindab_Type uses for ORad. E.g.
                // main width 10 gives 2.0711.
                double dist = 0.0;
                if (m_bullHead)
                    {
                     dist = m_run1_Width * 0.25;
                    }
                else
                    {
                     dist = m_main_Width * 0.20711;
                    }
                DPoint3d point2 = mainPort.Location;
                DPoint3d point1 = DPoint3d.FromXYZ(point2.X + dist, mainPort.Location.Y, mainPort.Location.Z);
                ehList.Add(_app.CreateLineElement(mainPort.Location, point1));
                ehList.Add(_app.CreateLineElement(point1, runPort1.Location));

                ehList.Add(_app.CreateLineElement(point1, runPort2.Location));


                }
            else  // the straight oval wye
                {

                DPoint3d point2 = mainPort.Location;
                // point1 is the main bend center (0,0,R), matching m_centerPts[0], and is passed
                // as the middle point of the arc.
                DPoint3d point1 = DPoint3d.FromXYZ(point2.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);

                // With a straight extension the arc ends at the bend end and a line continues to
                // run1; without one the arc ends at the run1 port.
                if (m_CTR_M_R1 > 0.0)
                    {

                    double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle1)); ;
                    double Z = m_radius - m_radius * Math.Cos(Angle.DegreesToRadians(m_angle1));
                    DPoint3d point3 = DPoint3d.FromXYZ(X, 0, Z);

                    ehList.Add(_app.CreateArcElement(mainPort.Location, point1, point3));
                    ehList.Add(_app.CreateLineElement(point3, runPort1.Location));
                    }
                else
                    {
                    ehList.Add(_app.CreateArcElement(mainPort.Location, point1, runPort1.Location));
                    }
               
                // point4 starts the branch arc on the Z axis at the centerline offset, and point1
                // moves to the branch center (0,0,offset - R).
                DPoint3d point4 = DPoint3d.FromXYZ(point2.X, 0, mainPort.Location.Z + m_centerLine_Offset);
                point1 = DPoint3d.FromXYZ(point2.X, mainPort.Location.Y, mainPort.Location.Z - m_radius + m_centerLine_Offset);
                if (m_CTR_M_R2 > 0.0)
                    {
                    double X1 = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle2));
                    // Branch bend end, mirroring the main one about the branch center: Z = offset
                    // - R + R cos a2.
                    double Z1 = m_centerLine_Offset - m_radius + (m_radius * Math.Cos(Angle.DegreesToRadians(m_angle2)));
                    DPoint3d point3 = DPoint3d.FromXYZ(X1, 0, Z1);

                    ehList.Add(_app.CreateArcElement(point4, point1, point3));
                    ehList.Add(_app.CreateLineElement(point3, runPort2.Location));
                    }
                else
                    {
                    ehList.Add(_app.CreateArcElement(point4, point1, runPort2.Location));
                    }


                }
            if (ehList != null)
                {
                SetTypeAndSymbology(ref ehList, BMdGraphicsType.Line);
                }
            return ehList;
            }// CreateCenterLine
        /// <summary>
        /// Intersects two circles in the XZ plane centered on the Z axis, at the main center (0, R)
        /// and the branch center (0, offset - R), with radii dRad1 and dRad2. Returns false and
        /// leaves xP and zP unchanged when the circles are too far apart, almost concentric
        /// (centers under 0.01 apart) or one lies inside the other.
        /// </summary>
        public bool calculateArcIntersetion(ref double xP, ref double zP, double dRad1, double dRad2)
            {
            double x1 = 0.0;
            double z1 = m_radius;

            double x2 = 0.0;
            double z2 = m_centerLine_Offset - m_radius;

            // The sum and difference of the radii bound the center distance at which the circles
            // meet.
            double d = dRad1 + dRad2;
            double d2 = dRad1 - dRad2;

            double z_diff = z2 - z1;
            double x_diff = x2 - x1;

            double d1 = Math.Sqrt(x_diff * x_diff + z_diff * z_diff);   // the centrelineoffset
            double a = Math.Atan2(z_diff, x_diff);

            double cos_term = Math.Cos(a);
            double sin_term = Math.Sin(a);

            if ((d1 > d) || (d1 < 0.01) || (d1 < Math.Abs(d2)))
                {
               
              
                return false;
                }

            // Touching circles, within 0.001, have one common point, taken on the line between the
            // centers at dRad1 from the first center.
            if ((Math.Abs(Math.Abs(d2) - d1) < 0.001) || ((d - d1) < 0.001))
                {
               
                xP = x1 + (dRad1 * cos_term);
                zP = z1 + (dRad1 * sin_term);
               
                }
            else
                {
                // a1 is the distance from the first center to the chord joining the two points,
                // (r1² - r2²)/(2 d1) + d1/2, and h1 is half the chord. E.g. R 10, offset 0 and
                // radii 15 and 15 give centers (0,10) and (0,-10), d1 20, a1 10 and h1 about
                // 11.18.
                double a1 = ((d * d2) / (2 * d1)) + (d1 * 0.5);
                double h1 = Math.Sqrt((dRad1 * dRad1) - (a1 * a1));
                double X_Min = x1 + (a1 * cos_term) - (h1 * sin_term);
                double Z_Min = z1 + (a1 * sin_term) + (h1 * cos_term);

                xP = x1 + (a1 * cos_term) + (h1 * sin_term);
                zP = z1 + (a1 * sin_term) - (h1 * cos_term);
                // Of the two intersections the one with larger X is kept; in the example they are
                // (-11.18, 0) and (11.18, 0), so (11.18, 0) is returned.
                if (X_Min > xP)
                    {
                    xP = X_Min;
                    zP = Z_Min;
                    }

                }
            
            
                return true;
            }// calculateArcIntersetion



        /// <summary>
        /// Replaces the run angles, offsets, lengths and crotch length with computed values: case 0
        /// gives a 45 degree wye, any other value a 90 degree bullhead tee. Both cases add values
        /// from HvacUtil.ConvertValue, so the exact lengths depend on what it returns.
        /// </summary>
        private void Set_Lindab_Type(int iCase)
            {
            if (iCase == 0)
                {
                m_run1_Angle = 45;
                m_run2_Angle = 45;
                // For case 0 every term scales with the main width W except runhorizontalOffset:
                // offsets equal runhorizontalOffset + 0.35355 W and lengths add ORad, 0.20711 W.
                // E.g. W 10 gives offsets runhorizontalOffset + 3.536 and lengths
                // runhorizontalOffset + 5.607.
                double ORad = 0.20711 * m_main_Width;
                double Gamma = Math.Sqrt(2) * 0.25;
                double runhorizontalOffset = HvacUtil.ConvertValue(Math.Sqrt(2) * 2);
                double nominalOffset = runhorizontalOffset + (Gamma * m_main_Width) + (ORad);
                m_run1_Offset = nominalOffset - (ORad);
                m_run2_Offset = nominalOffset - (ORad);
                m_run1_Length = (nominalOffset );
                m_run2_Length = (nominalOffset);
                double w = 2 * Gamma;
                // w is sqrt(2)/2, so the crotch is ORad + W/sqrt(2), about 0.91421 W; W 10 gives
                // about 9.142.
                m_crotch_Length = ORad + ((m_main_Width * 0.5) / w);

                }
            else
                {
                m_run1_Angle = 90;
                m_run2_Angle = 90;
                // Bullhead run2 lengths and offsets add half the width difference of the runs,
                // e.g. run1 width 12 and run2 width 8 put run2 2 beyond run1 in both.
                m_run1_Length = 0.5 * m_run1_Width + HvacUtil.ConvertValue(6);
                m_run2_Length = m_run1_Length + (m_run1_Width - m_run2_Width) * 0.5;
                m_run1_Offset = 0.5 * m_main_Width + HvacUtil.ConvertValue(6);
                m_run2_Offset = m_run1_Offset + (m_run1_Width - m_run2_Width) * 0.5;
                // The crotch length equals the run1 width.
                m_crotch_Length = (m_run1_Width);
                }
            }// Set_Lindab_Type


        ///<summary>
        /// sets the fitting defaults
        ///</summary>
        public void setFittingDefaults()
            {
            // Reads the sizes, angles and lengths from the component's properties into the fields,
            // clamps them, and writes each changed value back with SetDoubleValue so the stored
            // properties match what is drawn. The legacy branch also computes the tangent points,
            // arc intersection and minimum design lengths that Create3DElements uses.
            double miniumOvalGeometrySize = 1.0;
            double minHeight = 1.5;
            double maxAngle = 90.0;
            double minAngle = 15.0;
            double diff = 0.0;
            double mindif = 0.0;
            // tempLength is the HvacUtil.ConvertValue result for 1 and scales the minimum hard-wye
            // offset and length below.
            double tempLength = HvacUtil.ConvertValue(1);

            m_angle1 = _bmECObject.GetDoubleValue("ANGLE1");
            m_angle2 = _bmECObject.GetDoubleValue("ANGLE2");
            m_centerLine_Offset = _bmECObject.GetDoubleValue("CENTERLINE_OFFSET");
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_radius = _bmECObject.GetDoubleValue("RADIUS");
            m_run1_Height = _bmECObject.GetDoubleValue("RUN1_HEIGHT");
            m_run1_Width = _bmECObject.GetDoubleValue("RUN1_WIDTH");
            m_run2_Height = _bmECObject.GetDoubleValue("RUN2_HEIGHT");
            m_run2_Width = _bmECObject.GetDoubleValue("RUN2_WIDTH");
            m_CTR_M_R1 = _bmECObject.GetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN1");
            m_CTR_M_R2 = _bmECObject.GetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN2");
            // Hard wyes default to 45 degree runs; only BULLHEAD changes this to 90.
            m_run1_Angle = 45.0;        // inference and not stored variables
            m_run2_Angle = 45.0;        // inference and not stored variables
            //
            // modified for imperianl model v8.11.8.0
            // getting user defined stored values here.
            // user will need to set them if a reducing wye
            string hardwyeType = GetPropertyAsString("OVAL_WYE_TYPE", false);
            // An empty OVAL_WYE_TYPE counts as HARD; ToUpper makes the match case-insensitive, and
            // any value other than HARD or BULLHEAD selects the legacy geometry.
            if (hardwyeType == "")
                {
                hardwyeType = "HARD";
                }
            hardwyeType = hardwyeType.ToUpper();
            m_bullHead = false;
            m_hardWye = false;
            if (hardwyeType == "HARD")
                {
                m_hardWye = true;
                }
            if (hardwyeType == "BULLHEAD")
                {
                
                m_hardWye = true;
                m_bullHead = true;
                m_run1_Angle = 90.0;        // inference and not stored variables
                m_run2_Angle = 90.0;        // inference and not stored variables

                }
            
            // creating a minimum oval size
            if (m_main_Height < miniumOvalGeometrySize)
                {
                // Every section gets a height of at least 1.0 and a width of at least 1.5, and a
                // height within 0.01 of its width becomes width - 0.01, so no section is round;
                // e.g. width 1.5 and height 1.495 become 1.49.
                m_main_Height = miniumOvalGeometrySize;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
                }
            
            if (m_main_Width < minHeight)
                {
                m_main_Width = minHeight;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);

                }
            if (Math.Abs(m_main_Height - m_main_Width) < 0.01)
                {
                m_main_Height = m_main_Width - 0.01;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
                }
            if (m_run1_Height < miniumOvalGeometrySize)
                {
                m_run1_Height = miniumOvalGeometrySize;
                _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);
                }
            
            if (m_run1_Width < minHeight)
                {
                m_run1_Width = minHeight;
                _bmECObject.SetDoubleValue("RUN1_WIDTH", m_run1_Width);

                }
            if (Math.Abs(m_run1_Height - m_run1_Width) < 0.01)
                {
                m_run1_Height = m_run1_Width - 0.01;
                _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);
                }
            if (m_run2_Height < miniumOvalGeometrySize)
                {
                m_run2_Height = miniumOvalGeometrySize;
                _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                }
            
            if (m_run2_Width < minHeight)
                {
                m_run2_Width = minHeight;
                _bmECObject.SetDoubleValue("RUN2_WIDTH", m_run2_Width);

                }
            if (Math.Abs(m_run2_Height - m_run2_Width) < 0.01)
                {
                m_run2_Height = m_run2_Width - 0.01;
                _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                }
           
            // The hard path clamps each run to the main size, then keeps each section's width at
            // least 0.01 above its height even when the height was larger, e.g. width 10 and
            // height 12 end as 9.99. These later checks also catch a run height that the clamp to
            // the main height brought level with the run width.
            if (m_hardWye)
                {

                ///////////////////////////////////////
                /// New Geometry Manufactured Case  ///
                ///////////////////////////////////////
                if (m_run1_Width >m_main_Width)
                    {
                    m_run1_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("RUN1_WIDTH", m_run1_Width);
                    }
                if (m_run1_Height > m_main_Height)
                    {
                    m_run1_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);
                    }
                if (m_run2_Height > m_main_Height)
                    {
                    m_run2_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                    }
                if (m_run2_Width > m_main_Width)
                    {
                    m_run2_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("RUN2_WIDTH", m_run2_Width);

                    }
                if ((m_main_Width - m_main_Height) < 0.01)
                    {
                    m_main_Height = m_main_Width - 0.01;
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
                    }
                if ((m_run1_Width - m_run1_Height) < 0.01)
                    {
                    m_run1_Height = m_run1_Width - 0.01;
                    _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);
                    }
                if ((m_run2_Width - m_run2_Height) < 0.01)
                    {
                    m_run2_Height = m_run2_Width - 0.01;
                    _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                    }
                    string manufacturerName = "";
                // The manufacturer is consulted only when imperialFlag is set; otherwise the
                // user-entered offsets are used. A null MANUFACTURER also falls into the user
                // path, because null never equals the name compared below.
                if (imperialFlag)
                    {
                    manufacturerName = GetPropertyAsString("MANUFACTURER", false);
                    if (manufacturerName != null)
                        {
                        manufacturerName = manufacturerName.ToUpper();
                        }
                    }
                else
                    {
                    manufacturerName = "";
                    }
                //
                if (manufacturerName != "LINDAB")      // this means use the input offsets on select to the User
                    {

                    m_run1_Offset = _bmECObject.GetDoubleValue("RUN1_OFFSET");
                    m_run1_Length = _bmECObject.GetDoubleValue("RUN1_LENGTH");
                    m_run2_Offset = _bmECObject.GetDoubleValue("RUN2_OFFSET");
                    m_run2_Length = _bmECObject.GetDoubleValue("RUN2_LENGTH");
                    m_crotch_Length = _bmECObject.GetDoubleValue("CROTCH_LENGTH");
                    // Limits for user offsets and lengths; run2 uses the run1 limits too, which
                    // come from the main and run1 widths. E.g. main width 10, run1 width 8 and
                    // tempLength 1 give offsets in [5.4, 10], lengths in [4.4, 16] and crotch in
                    // [4, 12].
                    double minRun1Offset = m_main_Width* 0.5  + (tempLength * 0.4);
                    double maxRun1Offset = m_main_Width;
                    double minRun1Length = m_run1_Width * 0.5 + (0.4 * tempLength);
                    double maxRun1Length = m_run1_Width * 2;
                    double minCrotch = m_run1_Width * 0.5 ;
                    double maxCrotch = m_run1_Width * 1.5;

                    if (m_run1_Offset < minRun1Offset)
                        {
                        m_run1_Offset = minRun1Offset;
                        _bmECObject.SetDoubleValue("RUN1_OFFSET", m_run1_Offset);
                        }
                    // The maximum is checked after the minimum, so when the minimum exceeds the
                    // maximum the value ends at the maximum.
                    if (m_run1_Offset > maxRun1Offset)
                        {
                        m_run1_Offset = maxRun1Offset;
                        _bmECObject.SetDoubleValue("RUN1_OFFSET", m_run1_Offset);
                        }
                    if (m_run1_Length < minRun1Length)
                        {
                        m_run1_Length = minRun1Length;
                        _bmECObject.SetDoubleValue("RUN1_LENGTH", m_run1_Length);
                        }
                    if (m_run1_Length > maxRun1Length)
                        {
                        m_run1_Length = maxRun1Length;
                        _bmECObject.SetDoubleValue("RUN1_LENGTH", m_run1_Length);
                        }

                    if (m_run2_Offset < minRun1Offset)
                        {
                        m_run2_Offset = minRun1Offset;
                        _bmECObject.SetDoubleValue("RUN2_OFFSET", m_run2_Offset);
                        }
                    if (m_run2_Offset > maxRun1Offset)
                        {
                        m_run2_Offset = maxRun1Offset;
                        _bmECObject.SetDoubleValue("RUN2_OFFSET", m_run2_Offset);
                        }
                    if (m_run2_Length < minRun1Length)
                        {
                        m_run2_Length = minRun1Length;
                        _bmECObject.SetDoubleValue("RUN2_LENGTH", m_run2_Length);
                        }
                    if (m_run2_Length > maxRun1Length)
                        {
                        m_run2_Length = maxRun1Length;
                        _bmECObject.SetDoubleValue("RUN2_LENGTH", m_run2_Length);
                        }
                    if (m_crotch_Length < minCrotch)
                        {
                        m_crotch_Length = minCrotch;
                        _bmECObject.SetDoubleValue("CROTCH_LENGTH", m_crotch_Length);
                        }
                    if (m_crotch_Length > maxCrotch)
                        {
                        m_crotch_Length = maxCrotch;
                        _bmECObject.SetDoubleValue("CROTCH_LENGTH", m_crotch_Length);
                        }

                    }

                else if (manufacturerName == "LINDAB")     // legacy defined values 
                    {
                    // This path overrides any user offsets with computed ones, bullhead or 45
                    // degree wye.
                    if (m_bullHead)
                        {
                        Set_Lindab_Type(1);     // set this up
                        }
                    else
                        {
                        Set_Lindab_Type(0);     // set this up
                        }
                    // The properties receive values rounded to 2 decimals; the fields used for
                    // geometry keep the unrounded values.
                    _bmECObject.SetDoubleValue("RUN1_OFFSET", Math.Round(m_run1_Offset, 2));
                    _bmECObject.SetDoubleValue("RUN1_LENGTH", Math.Round(m_run1_Length, 2));
                    _bmECObject.SetDoubleValue("RUN2_OFFSET", Math.Round(m_run2_Offset, 2));
                    _bmECObject.SetDoubleValue("RUN2_LENGTH", Math.Round(m_run2_Length, 2));
                    _bmECObject.SetDoubleValue("CROTCH_LENGTH", Math.Round(m_crotch_Length, 2));

                    }
                }

            else
                {

                // Legacy path: both bend angles are held between 15 and 90 degrees.
                if (m_angle1 < minAngle)
                    {
                    m_angle1 = minAngle;
                    _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                    }
                if (m_angle1 > maxAngle)
                    {
                    m_angle1 = maxAngle;
                    _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                    }
                if (m_angle2 < minAngle)
                    {
                    m_angle2 = minAngle;
                    _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                    }
                if (m_angle2 > maxAngle)
                    {
                    m_angle2 = maxAngle;
                    _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                    }
                // In the legacy geometry run1 always takes the main section; any difference is
                // overwritten.
                if (Math.Abs(m_main_Width - m_run1_Width) > 0.0)  // tee run no necessarily stored
                    {
                    m_run1_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("RUN1_WIDTH", m_run1_Width);

                    }
                if (Math.Abs(m_main_Height - m_run1_Height) > 0.0)  // tee run no necessarily stored
                    {
                    m_run1_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);

                    }
                if (m_run2_Height > m_main_Height)
                    {
                    m_run2_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                    }
                if (m_run2_Width > m_main_Width)
                    {
                    m_run2_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("RUN2_WIDTH", m_run2_Width);

                    }
                // Keeps run2's long side on the same axis as the main's: a main wider than tall
                // with a branch taller than wide gets branch height width - 0.001, and the reverse
                // gets width + 0.001.
                if (m_main_Width > m_main_Height && m_run2_Width < m_run2_Height)
                    {
                    m_run2_Height = m_run2_Width - 0.001;
                    _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                    }
                if (m_main_Width < m_main_Height && m_run2_Width > m_run2_Height)
                    {
                    m_run2_Height = m_run2_Width + 0.001;
                    _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
               }
                // The centerline offset is held within plus or minus half the height difference;
                // e.g. main height 10 and branch height 6 give the range -2 to 2.
                if (m_centerLine_Offset > ((m_main_Height - m_run2_Height) * 0.5))
                    {
                    m_centerLine_Offset = (m_main_Height - m_run2_Height) * 0.5;
                    _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
                    }
                if (m_centerLine_Offset < ((m_run2_Height - m_main_Height) * 0.5))
                    {
                    m_centerLine_Offset = (m_run2_Height - m_main_Height) * 0.5;
                    _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
                    }

                // The radius must exceed half the main height so the inner arc radius R - H/2
                // stays positive; a value at or below it becomes H/2 + 0.1.
                if (m_radius <= m_main_Height * 0.5)
                    {

                    m_radius = m_main_Height * 0.5 + 0.1;
                    _bmECObject.SetDoubleValue("RADIUS", m_radius);
                    }

                m_main_ORad = m_radius + (m_main_Height * 0.5);
                m_branch_ORad = m_radius + (m_run2_Height * 0.5);
                double wdiff = Math.Abs(m_main_Width - m_run2_Width);
                double hdiff = Math.Abs(m_main_Height - m_run2_Height);

                // When width or height matches the main the branch is centered with offset 0;
                // then, for unequal angles, if the main outer tangent point falls below Z 0 or the
                // branch outer tangent point rises above it, ANGLE2 is set to ANGLE1.
                if ((wdiff < 0.001) || (hdiff < 0.001))
                    {
                    m_centerLine_Offset = 0.0;
                    _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
                    //
                    double xIntersec = m_radius - (m_main_ORad * Math.Cos(Angle.DegreesToRadians(m_angle1)));
                    double zIntersect = m_centerLine_Offset - m_radius + (m_branch_ORad * Math.Cos(Angle.DegreesToRadians(m_angle2)));
                    if (Math.Abs(m_angle1 - m_angle2) > 0)
                        {
                        if ((xIntersec < 0) || (zIntersect > 0))
                            {
                            m_angle2 = m_angle1;
                            _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                            }

                        }
                    }


                // Gamma and BETA are the inner arc radii of the main and branch bends.
                double Gamma = m_radius - (m_main_Height * 0.5);
                double BETA = m_radius - (m_run2_Height * 0.5);

                double sn1 = Math.Sin(Angle.DegreesToRadians(m_angle1));
                double sn2 = Math.Sin(Angle.DegreesToRadians(m_angle2));

                double cos1 = Math.Cos(Angle.DegreesToRadians(m_angle1));
                double cos2 = Math.Cos(Angle.DegreesToRadians(m_angle2));

                double tan1 = Math.Tan(Angle.DegreesToRadians(m_angle1));
                double tan2 = Math.Tan(Angle.DegreesToRadians(m_angle2));
                
                // Main points for R 10, H 6 and ANGLE1 90: inner (7, 0, 10), outer (13, 0, 10),
                // and the outer point pushed 2H = 12 along the run gives (13, 0, 22).
                double x = Gamma * sn1;
                double Z = m_radius - (Gamma * cos1);
                m_mainPts[0] = (DPoint3d.FromXYZ(x, 0, Z));

                // cacluate the reduced main tangent point
                x = m_main_ORad * sn1;
                Z = m_radius - (m_main_ORad * cos1);
                m_mainPts[1] = (DPoint3d.FromXYZ(x, 0, Z));


                // calculate the branch tangent point ( drop the arc)
                x = x + (m_main_Height * cos1 * 2.0);
                Z = Z + (m_main_Height * sn1 * 2.0);
                m_mainPts[2] = (DPoint3d.FromXYZ(x, 0, Z));
              


                m_centerPts[0] = (DPoint3d.FromXYZ(0, 0, m_radius));


                // calculate the reduced branch tangent point
                x = BETA * sn2;
                // Branch points mirror the main ones about the branch center (0, offset - R), and
                // the pushed point moves along (cos a2, -sin a2) by twice the main height.
                Z = m_centerLine_Offset - m_radius + (BETA * cos2);
                m_branchPts[0] = (DPoint3d.FromXYZ(x, 0, Z));

                // cacluate the reduced main tangent point
                x = m_branch_ORad * sn2;
                Z = m_centerLine_Offset - m_radius + (m_branch_ORad * cos2);
                m_branchPts[1] = (DPoint3d.FromXYZ(x, 0, Z));

                // calculate the branch tangent point ( drop the arc)
                x = x + (m_main_Height * cos2 * 2.0);
                Z = Z - (m_main_Height * sn2 * 2.0);
                m_branchPts[2] = (DPoint3d.FromXYZ(x, 0, Z));
     


                m_centerPts[1] = (DPoint3d.FromXYZ(0, 0, m_centerLine_Offset - m_radius));
                double X1 = 0.0;
                double Z1 = 0.0;
                // Intersection of the two outer arcs; when calculateArcIntersetion returns false,
                // X1 and Z1 stay 0.
                calculateArcIntersetion(ref X1, ref Z1, m_main_ORad, m_branch_ORad);
                m_secPts[0] = (DPoint3d.FromXYZ(X1, 0, Z1));
                m_secPts[1] = (DPoint3d.FromXYZ(0, 0, 0));
               
                bool diagnose = false;
                // When either outer tangent point lies at smaller X than the arc intersection, the
                // straight extensions must be long enough to clear the other bend; diff and mindif
                // collect those minimum lengths for run1 and run2.
                if (m_mainPts[1].X < X1 || m_branchPts[1].X < X1)
                    {
                    diagnose = true;

                    }
                else
                    {
                    diff = 0.0;
                    mindif = 0.0;

                    }

                if (diagnose)
                    {
                    DPoint3d tempP1 = new DPoint3d();
                    ElementHolder[] ehArray = new ElementHolder[2];

                    // Both tangent points fall short: the radial lines of the two bends are
                    // intersected, then the pushed outer lines, and each minimum is the distance
                    // from that second intersection to the bend's outer tangent point. A failed
                    // intersection leaves both at 0.
                    if ((m_mainPts[1].X < X1) && (m_branchPts[1].X < X1))
                        {
                        double m1 = 0.0;
                        double m2 = 0.0;
                        ehArray[0] = _app.CreateLineElement(m_mainPts[0], m_mainPts[1]);
                        ehArray[1] = _app.CreateLineElement(m_branchPts[0], m_branchPts[1]);

                        // PathIntersect returning 0 is treated as a found intersection, written to
                        // tempP1.
                        if (0 == _app.PathIntersect(ref tempP1, ehArray[0], ehArray[1], 5))
                            {
                            m_secPts[1] = tempP1;
                            ehArray[0] = _app.CreateLineElement(m_mainPts[1], m_mainPts[2]);
                            ehArray[1] = _app.CreateLineElement(m_branchPts[1], m_branchPts[2]);
                            if (0 == _app.PathIntersect(ref tempP1, ehArray[0], ehArray[1], 5))
                                {
                                m_secPts[2] = tempP1;
                                m1 = m_secPts[2].Distance(ref m_mainPts[1]);
                                m2 = m_secPts[2].Distance(ref m_branchPts[1]);
                                }
                            }

                        diff = m1;
                        mindif = m2;
                        }
                    else
                        {
                        // Only one tangent point falls short: a line from (0,0,offset) to the arc
                        // intersection is tested against that bend's radial line.
                        DPoint3d p2 = DPoint3d.FromXYZ(0, 0, m_centerLine_Offset);
                        ehArray[0] = _app.CreateLineElement(p2, m_secPts[0]);

                        if (m_mainPts[1].X < X1)
                            {
                            ehArray[1] = _app.CreateLineElement(m_mainPts[0], m_mainPts[1]);
                            if (0 == _app.PathIntersect(ref tempP1, ehArray[0], ehArray[1], 5))
                                {
                                m_secPts[1] = tempP1;
                                // The run1 minimum is the largest of how far the hit point sits
                                // inside the branch outer arc, the distance from the arc
                                // intersection to the main outer tangent point, and how far that
                                // tangent point sits inside the branch outer arc.
                                diff = m_branch_ORad - m_secPts[1].Distance(ref m_centerPts[1]);
                                }
                            
                            double dis1 = m_secPts[0].Distance(ref m_mainPts[1]);
                            if (dis1 > diff)
                                {
                                diff = dis1;
                                }
                            dis1 = m_branch_ORad - m_centerPts[1].Distance(ref m_mainPts[1]);
                            if (dis1 > diff)
                                {
                                diff = dis1;
                                }
                            mindif = 0.0;
                            }
                        else
                            {
                            ehArray[1] = _app.CreateLineElement(m_branchPts[0], m_branchPts[1]);
                            if (0 == _app.PathIntersect(ref tempP1, ehArray[0], ehArray[1], 5))
                                {
                                m_secPts[1] = tempP1;
                                // The run2 case mirrors this against the main outer arc and the
                                // branch outer tangent point.
                                mindif = m_main_ORad - m_secPts[1].Distance(ref m_centerPts[0]);
                                }

                            double tempDiff = m_secPts[0].Distance(ref m_branchPts[1]);
                            if (tempDiff > mindif)
                                {
                                mindif = tempDiff;
                                }
                            tempDiff = m_main_ORad - m_centerPts[0].Distance(ref m_branchPts[1]);
                            if (tempDiff > mindif)
                                {
                                mindif = tempDiff;
                                }
                            diff = 0.0;
                            }

                        }
                    }

                // Design lengths below the computed minimum are raised to it plus 0.01; with no
                // conflict both minimums are 0, so only negative lengths change.
                if (m_CTR_M_R1 < diff)
                    {
                    m_CTR_M_R1 = diff + 0.01;
                    _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN1", m_CTR_M_R1);

                    }
                if (m_CTR_M_R2 < mindif)
                    {
                    m_CTR_M_R2 = mindif + 0.01;
                    _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN2", m_CTR_M_R2);
                    }
                }

            } //setFittingDefaults
        

        }//OvalWye

    }//HvacComponents
