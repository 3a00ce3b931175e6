/*
 * Builds a four-port duct cross made of an oval main section running along +X from the origin, a
 * run port at its far end and two round branches on opposite sides. Setup refreshes the port
 * references, calls setFittingDefaults to read, clamp and write back the EC properties, and then
 * places ports and placement points from the resulting fields. Create3DElements calls Setup and
 * then draws the main body, both branches and an optional reducing extension, followed by
 * insulation, end preparations and a centerline. All geometry reads the m_ fields filled by
 * setFittingDefaults, so Setup must run before any drawing. When imperialFlag is set,
 * GetLindabValues runs last and may replace the validated sizes with fixed catalog dimensions and
 * codes.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;
    #endregion

    /// <summary>
    /// Cross fitting whose working dimensions live in the private m_ fields. Those fields are
    /// loaded from the EC object on every Setup and are then shared by the port, geometry,
    /// insulation and centerline code. Any correction made to them is also written back to the EC
    /// object.
    /// </summary>
    public class OvalRoundCross : HvacComponent
    {
        #region Private Fields
        private bool m_initialized;
        #region command properties
        /// <summary>
        /// Branch angles are in degrees. Only straight taps read them from the EC object, clamped
        /// to the range from Branch.LowestAngle to 90. Every other branch type forces both angles
        /// to 90.
        /// </summary>
        private double m_branch1_Angle;
        /// <summary>
        /// Raised to at least Branch.LowestDimension. It is then capped at the main section's
        /// height for MINOR branches or at its width for MAJOR branches.
        /// </summary>
        private double m_branch1_Diameter;
        /// <summary>
        /// Distance from the main centerline to the branch port along the branch direction. Setup
        /// uses it as the radius of the port position, and the geometry shortens it by the
        /// flat-face distance.
        /// </summary>
        private double m_branch1_Length;
        /// <summary>
        /// X position of the branch centerline measured from the main port at the origin. It is
        /// bounded below and above by the tee validator.
        /// </summary>
        private double m_branch1_Offset;
        private double m_branch2_Angle;
        private double m_branch2_Diameter;
        private double m_branch2_Length;
        private double m_branch2_Offset;
        /// <summary>
        /// Radial flare added on each side of the branch base diameter. It stays non-zero only for
        /// EXPANDED_BASE_TAP; setFittingDefaults zeroes it for every other type.
        /// </summary>
        private double m_taper1_Length;
        private double m_taper2_Length;
        /// <summary>
        /// Total distance from the main port to the run port. This includes m_extension_Length,
        /// which is always drawn as the last segment before the run port.
        /// </summary>
        private double m_length;
        /// <summary>
        /// Main port oval size. Height and width are kept from being equal, so the section always
        /// has a flat side.
        /// </summary>
        private double m_main_Height;
        private double m_main_Width;
        /// <summary>
        /// Run port oval size. It is forced to match the main section's orientation,
        /// wider-than-tall or taller-than-wide.
        /// </summary>
        private double m_run_Height;
        private double m_run_Width;
        /// <summary>
        /// Half the length of the flat part of the main oval on the face where the branches attach.
        /// It is zero when the attachment face has no flat. Branch surfaces start this far from the
        /// centerline.
        /// </summary>
        private double m_half_Flat;
        /// <summary>
        /// Length of the transition from the main size to the run size at the run end. Zero means
        /// no transition is drawn.
        /// </summary>
        private double m_extension_Length;
        /// <summary>
        /// Shift applied to a boot-tap branch base, equal to half of (branch length minus half
        /// flat). It is zero for other branch types.
        /// </summary>
        private double m_boot_Tap1_Offset;
        private double m_boot_Tap2_Offset;
        /// <summary>
        /// Upper-cased BRANCH_AXIS value, defaulting to MINOR. MINOR puts the branches in the XY
        /// plane and anything else puts them in the XZ plane.
        /// </summary>
        private string m_branch_Axis;
        /// <summary>
        /// Upper-cased BRANCH_TYPE with spaces turned into underscores, defaulting to STRAIGHT_TAP.
        /// </summary>
        private string m_branch_Type;
        #endregion
        #endregion

        // Ports
        protected OvalGasPort mainPort;
        /// <summary>
        /// The four port fields mirror entries of _ports by position. Setup re-reads them from the
        /// list, so they can differ from the objects created in the constructor.
        /// </summary>
        protected OvalGasPort runPort;
        protected RoundGasPort branchPort1;
        protected RoundGasPort branchPort2;

        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public OvalRoundCross()
        {
            // Creates the four ports with IDs 1 to 4 and fixed names. All their sizes and
            // positions are left for Setup to fill.
            _discipline = (ushort)BMdDiscipline.Hvac;
            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPort1 = new RoundGasPort();
            branchPort1.ID = 3;
            branchPort1.Name = "BRANCH1_PORT";

            branchPort2 = new RoundGasPort();
            branchPort2.ID = 4;
            branchPort2.Name = "BRANCH2_PORT";

            // The add order fixes the list positions main, run, branch1, branch2. Setup and
            // therefore every later method read the ports back by those indexes.
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort1);
            _ports.Add(branchPort2);
        }
        #endregion

        #region Setup
        /// <summary>
        /// This method create the shape and populates the list of placement points
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }
            // Base setup runs first. The port fields are then re-fetched by index, and the "as"
            // casts leave a field null if the entry has another type, which is why every placement
            // below is guarded.
            base.Setup();

            mainPort = _ports[0] as OvalGasPort;
            // With fewer than four ports in the list, only the main port is refreshed. The other
            // three fields keep whatever references they already held.
            if (_ports.Count == 4)
            {
                runPort = _ports[1] as OvalGasPort;
                branchPort1 = _ports[2] as RoundGasPort;
                branchPort2 = _ports[3] as RoundGasPort;
            }

            // Dimensions must be loaded and clamped before any port is placed, because every
            // location and size below reads the fields this call sets. It also runs the catalog
            // override, so those values reach the ports too.
            setFittingDefaults();

            #region Connectors
            if (mainPort != null)
            {
                // The main port sits at the origin facing -X with +Z as its orientation. The run
                // port mirrors it at X = m_length facing +X.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
            }

            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(m_length, 0.0, 0.0);
                runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
            }

            // Branch 1 port position is offset + L·cos(angle) along X and L·sin(angle) sideways on
            // the negative side. Example: offset 10, length 8, angle 90 gives X = 10 and Y = -8 on
            // the MINOR axis. At 45 degrees it gives X ≈ 15.66 and Y ≈ -5.66.
            double angle = m_branch1_Angle * Math.PI / 180.0;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            BMCursor cursor = new BMCursor();
            DPoint3d point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            point.X += m_branch1_Offset + m_branch1_Length * cos;
            // On the MINOR axis the branch leaves along -Y and the cursor is turned by the
            // negative angle about its Y direction. Otherwise it leaves along -Z and the cursor is
            // turned by the positive angle about its Z direction.
            if (m_branch_Axis.Equals("MINOR"))
            {
                point.Y -= m_branch1_Length * sin;
                cursor.Rotate(BMdCursorDirection.Y, -angle);
            }
            else
            {
                point.Z -= m_branch1_Length * sin;
                cursor.Rotate(BMdCursorDirection.Z, angle);
            }

            // Column 0 of the rotated cursor frame, held in the variable named orientation,
            // becomes the port's Direction. Column 2 becomes its Orientation. Both are normalized
            // before use.
            DVector3d orientation = cursor.Orientation.GetColumn(0);
            DVector3d direction = cursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            orientation.NormalizeInPlace();
            if (branchPort1 != null)
            {
                branchPort1.Location = point;
                branchPort1.Orientation = direction;
                branchPort1.Direction = orientation;
                branchPort1.Diameter = m_branch1_Diameter;
            }

            // Branch 2 mirrors branch 1: it goes to +Y or +Z and uses the opposite rotation sign.
            angle = m_branch2_Angle * Math.PI / 180.0;
            cos = Math.Cos(angle);
            sin = Math.Sin(angle);
            // A new cursor is needed so the rotation applied for branch 1 does not add to branch
            // 2's.
            cursor = new BMCursor();
            point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            point.X += m_branch2_Offset + m_branch2_Length * cos;
            if (m_branch_Axis.Equals("MINOR"))
            {
                point.Y += m_branch2_Length * sin;
                cursor.Rotate(BMdCursorDirection.Y, angle);
            }
            else
            {
                point.Z += m_branch2_Length * sin;
                cursor.Rotate(BMdCursorDirection.Z, -angle);
            }

            orientation = cursor.Orientation.GetColumn(0);
            direction = cursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            orientation.NormalizeInPlace();
            if (branchPort2 != null)
            {
                branchPort2.Location = point;
                branchPort2.Orientation = direction;
                branchPort2.Direction = orientation;
                branchPort2.Diameter = m_branch2_Diameter;
            }
            #endregion

            #region Placement Points
            // Placement points are rebuilt from scratch on each Setup. Ports come first in port
            // order, followed by two non-port points on the main centerline at the two branch
            // offsets.
            _placementPoints.Clear();

            if (mainPort != null)
            {
                PlacementPoint pt = new PlacementPoint(mainPort);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }

            if (runPort != null)
            {
                PlacementPoint pt = new PlacementPoint(runPort);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }

            if (branchPort1 != null)
            {
                PlacementPoint pt = new PlacementPoint(branchPort1);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }

            if (branchPort2 != null)
            {
                PlacementPoint pt = new PlacementPoint(branchPort2);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }

            // These points lie on the main axis at each branch's offset, the same points
            // CreateCenterLine starts its branch lines from.
            point = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);
            PlacementPoint placementPoint1 = new PlacementPoint(point);
            placementPoint1.IsPort = false;
            _placementPoints.Add(placementPoint1);

            point = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            PlacementPoint placementPoint2 = new PlacementPoint(point);
            placementPoint2.IsPort = false;
            _placementPoints.Add(placementPoint2);

            #endregion
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Aligns COMPONENT_TYPE with the API's current specification name, using case-insensitive
        /// substring tests. A spec containing the manufacturer token and "doublewall" forces
        /// DOUBLEWALL_ONE unless the type already mentions "double". A "singlewall" spec forces
        /// SINGLEWALL unless the type already mentions "single". Any other spec leaves the property
        /// alone.
        /// </summary>
        private void checkContructionConfiguration()
        {
            BMECApi specApi = BMECApi.Instance;
            string currentSpecName = specApi.CurrentSpecName;

            if (currentSpecName.ToLower().Contains("lindab"))
            {
                if (currentSpecName.ToLower().Contains("doublewall"))
                {
                    string constructionType = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!constructionType.ToLower().Contains("double"))
                    {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                        return;
                    }
                }
                else if (currentSpecName.ToLower().Contains("singlewall"))
                {
                    string constructionType = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!constructionType.ToLower().Contains("single"))
                    {
                        this._bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// Gives all four ports a male end preparation. Main and run use a fixed length of 2.0
        /// passed without unit conversion, and each branch uses Get_ConnectionLength of its own
        /// diameter. All four port fields are dereferenced, so all must be non-null when this runs.
        /// </summary>
        private void SetEndprepValues()
        {
            mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2.0;
            runPort.EndPreparation = "HVAC_MALE_END";
            runPort.EndPreparationLength = 2.0;
            branchPort1.EndPreparation = "HVAC_MALE_END";
            branchPort1.EndPreparationLength = Get_ConnectionLength(m_branch1_Diameter);
            branchPort2.EndPreparation = "HVAC_MALE_END";
            branchPort2.EndPreparationLength = Get_ConnectionLength(m_branch2_Diameter);
        }

        /// <summary>
        /// Replaces the validated sizes with fixed catalog rules for one manufacturer's
        /// specifications. It writes LENGTH, offsets, branch lengths, DEVICE_TYPE_CODE,
        /// DESCRIPTION, MATERIAL and MANUFACTURER back to the EC object. It runs at the end of
        /// setFittingDefaults, so Setup places the ports from these overridden fields.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi specApi = BMECApi.Instance;
            string currentSpecName = "";
            currentSpecName = GetPropertyAsString("SPECIFICATION", false);
            // A null SPECIFICATION stops everything here. A non-empty value is pushed into the API
            // as the current spec, and an empty value is replaced by the API's current spec.
            if (currentSpecName == null)
            {
                return;
            }
            if (currentSpecName != "")
            {
                specApi.CurrentSpecName = currentSpecName;
            }
            else
            {
                currentSpecName = specApi.CurrentSpecName;
            }

            // Runs before the spec test below, so COMPONENT_TYPE may already be corrected even
            // when no catalog values end up being applied.
            checkContructionConfiguration();

            // Only spec names containing the single-wall or double-wall variant of the
            // manufacturer token, and not containing "safe", get catalog dimensions. A matching
            // "safe" spec changes nothing further, and a non-matching spec only clears
            // DEVICE_TYPE_CODE.
            if (currentSpecName.ToLower().Contains("lindab-singlewall") || currentSpecName.ToLower().Contains("lindab-doublewall"))
            {
                if (!currentSpecName.ToLower().Contains("safe"))
                {
                    SetEndprepValues();
		
                    // Recomputes the reducing extension as half of the larger signed reduction
                    // plus ConvertValue(6.0). Example: main 20x10 and run 14x8 give a width
                    // reduction of 6 against a height reduction of 2, so 6·0.5 + the 6 allowance.
                    // Equal main and run sizes keep the value from setFittingDefaults.
                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                        {
                            m_extension_Length = (m_main_Width - m_run_Width) * 0.5 + HvacUtil.ConvertValue(6.0);
                        }
                        else
                        {
                            m_extension_Length = (m_main_Height - m_run_Height) * 0.5 + HvacUtil.ConvertValue(6.0);
                        }

                        // Floors the extension at ConvertValue(4.0). A large negative difference,
                        // where the run is bigger than the main, is what can push the result below
                        // that.
                        if (m_extension_Length < HvacUtil.ConvertValue(4.0))
                        {
                            m_extension_Length = HvacUtil.ConvertValue(4.0);
                        }
                    }

                    _bmECObject.SetStringValue("SPECIFICATION", currentSpecName);
                    // The angle in radians is used only by the lateral straight-tap formulas
                    // below.
                    double angle = Angle.DegreesToRadians(m_branch1_Angle);
                    // A non-zero wall thickness selects the double-wall codes, which append the
                    // thickness. Every outer size below adds two walls to the nominal width or
                    // diameter.
                    double wallThickness_local = GetWallThickness();
                    // On the MINOR axis the four branch-type tests are separate if statements
                    // rather than an else chain. Each block sets its own values, and a type
                    // matching none of them gets no catalog values.
                    if (m_branch_Axis.Equals("MINOR"))
                    {
                        if (m_branch_Type.Equals("BOOT_TAP") || m_branch_Type.Equals("BOOT TAP"))
                        {
                                // Boot taps reach half the outer main width plus ConvertValue(4.0)
                                // from the centerline. Both branches get the same length.
                                m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(4.0);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                m_branch2_Length = m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);

                                // A reducing cross adds m_extension_Length to the catalog length,
                                // and the branch offset is the same either way. Example with wall
                                // 0 and allowances taken as 8 and 6: diameter 10 gives a tee part
                                // of 18 and an offset of 5 + 6 = 11, so the branch spans X 6 to
                                // 16.
                                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                                {
                                    m_length = m_branch1_Diameter + 2 * wallThickness_local + HvacUtil.ConvertValue(8.0) + m_extension_Length;
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset =  (m_branch1_Diameter + 2 * wallThickness_local) / 2.0 + HvacUtil.ConvertValue(6.0);
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                    if(wallThickness_local != 0.0)
                                    {
                                        // The code is a fixed prefix followed by the dimensions
                                        // joined with hyphens. Each dimension uses default
                                        // double-to-string formatting, so the text follows the
                                        // current culture and full precision.
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXBSCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" +
                                                                                m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" +
                                                                                m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing crossing tee with round boot taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE","FORXBSC-"+ m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                                                m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                                                m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing crossing tee with round boot taps on minor axis");
                                    }
                                }
                                else
                                {
                                    // Same rule as the reducing case without the extension, with
                                    // the non-reducing code prefixes.
                                    m_length = m_branch1_Diameter + 2 * wallThickness_local + HvacUtil.ConvertValue(8.0);
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = (m_branch1_Diameter + 2 * wallThickness_local) / 2.0 + HvacUtil.ConvertValue(6.0);
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXBSCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString()  + "-" +
                                                                                m_branch1_Diameter.ToString() + "-" + m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval crossing tee with round boot taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXBSC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" +
                                                                                m_branch1_Diameter.ToString() + "-" +  m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round boot taps on minor axis");
                                    }
                                }
                                // Both branches share one offset, so the taps sit directly
                                // opposite each other.
                                m_branch2_Offset = m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");

                        }
                        // Straight taps reach half the outer main width plus ConvertValue(2.0).
                        // The 90-degree and lateral cases then set length and offset differently.
                        if (m_branch_Type.Equals("STRAIGHT_TAP") || m_branch_Type.Equals("STRAIGHT TAP"))
                        {
                                m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(2.0);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                m_branch2_Length = m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                                {
                                    if (m_branch1_Angle == 90.0)
                                    {
                                        // At 90 degrees the tee part is the outer diameter plus
                                        // ConvertValue(4.0), with the branch at its middle. The
                                        // extension is added after the offset, so it does not move
                                        // the branch.
                                        m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(4.0) + m_extension_Length;
                                        _bmECObject.SetDoubleValue("LENGTH", m_length);
                                        m_branch1_Offset = (m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(4.0)) / 2.0;
                                        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                        m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(2.0);
                                        _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                        m_branch2_Length = m_branch1_Length;
                                        m_branch2_Offset = m_branch1_Offset;
                                        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                        _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                    }
                                    else
                                    {
                                        // Lateral tap length simplifies to r + D/(2·tanθ) +
                                        // W/(2·sinθ), with r = ConvertValue(2.5), D the outer
                                        // branch diameter and W the outer main width. Example with
                                        // θ = 45°, D = 10, W = 20 and r taken as 2.5: 2.5 + 5 +
                                        // 14.14 = 21.64.
                                        double runTapOffsetOnRun = HvacUtil.ConvertValue(2.5);
                                        m_branch1_Length = (runTapOffsetOnRun * Math.Tan(angle) + (m_branch1_Diameter+ 2.0*wallThickness_local) * 0.5) / Math.Tan(angle) + (m_main_Width + 2.0*wallThickness_local) * 0.5 / Math.Sin(angle);
                                        _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                        // The tee part is the branch's footprint along the main,
                                        // D/sinθ, plus ConvertValue(4.0). The offset is half that
                                        // length moved back by (W/2)/tanθ, the run-along distance
                                        // to the main's far side.
                                        m_length = (m_branch1_Diameter + 2.0*wallThickness_local) * (1.0 / Math.Sin(angle)) + HvacUtil.ConvertValue(4.0);
                                        m_branch1_Offset = m_length - ((m_main_Width + 2.0*wallThickness_local) / 2.0 / Math.Tan(angle) + m_length / 2.0);
                                        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                        m_branch2_Length = m_branch1_Length;
                                        m_branch2_Offset = m_branch1_Offset;
                                        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                        _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                        // The extension is added only after the offset is fixed,
                                        // so the offset stays measured within the tee part. LENGTH
                                        // is written last for that reason.
                                        m_length = m_length + m_extension_Length;
                                        _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    }
                                    // For lateral taps the branch angle follows the code prefix
                                    // directly. The 90-degree codes have no angle and start the
                                    // dimensions after a hyphen.
                                    if (wallThickness_local != 0.0)
                                    {
                                        if (m_branch1_Angle != 90.0)
                                        {
                                           _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXVCI" + m_branch1_Angle.ToString() + "-" + 
                                                            m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + 
                                                            m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + wallThickness_local.ToString());
                                           _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with lateral round taps on minor axis");
                                        }
                                        else
                                        {
                                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXVC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with round straight taps on minor axis");
                                        }
                                    }
                                    else if (m_branch1_Angle != 90.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXVC" + m_branch1_Angle.ToString() + "-" +
                                                        m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + 
                                                        m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                        m_branch2_Diameter.ToString() + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with lateral round taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                        m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                        m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round straight taps on minor axis");
                                    }
                                }
                                else
                                {
                                    // Equal main and run sizes use the same straight-tap formulas
                                    // without the extension. LENGTH is written immediately because
                                    // nothing is added afterwards.
                                    if (m_branch1_Angle == 90.0)
                                    {
                                        m_length = m_branch1_Diameter + 2 * wallThickness_local + HvacUtil.ConvertValue(4.0);
                                        _bmECObject.SetDoubleValue("LENGTH", m_length);
                                        m_branch1_Offset = m_length / 2.0;
                                        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                        m_branch1_Length = (m_main_Width + 2 * wallThickness_local) / 2.0 + HvacUtil.ConvertValue(2.0);
                                        _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                        m_branch2_Length = m_branch1_Length;
                                        m_branch2_Offset = m_branch1_Offset;
                                        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                        _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                    }
                                    else
                                    {
                                        double runTapOffsetOnRun = HvacUtil.ConvertValue(2.5);
                                        m_branch1_Length = (runTapOffsetOnRun * Math.Tan(angle) + (m_branch1_Diameter + 2.0*wallThickness_local) * 0.5) / Math.Tan(angle) + (m_main_Width + 2.0*wallThickness_local) * 0.5 / Math.Sin(angle);
                                        _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                        m_length = (m_branch1_Diameter + 2.0*wallThickness_local) * (1.0 / Math.Sin(angle)) + HvacUtil.ConvertValue(4.0);
                                        _bmECObject.SetDoubleValue("LENGTH", m_length);
                                        m_branch1_Offset = m_length - ((m_main_Width + 2.0*wallThickness_local) / 2.0 / Math.Tan(angle) + m_length / 2.0);
                                        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                        m_branch2_Length = m_branch1_Length;
                                        m_branch2_Offset = m_branch1_Offset;
                                        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                        _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                    }
                                    if (wallThickness_local != 0.0)
                                    {
                                        if (m_branch1_Angle != 90.0)
                                        {
                                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXVCI" + m_branch1_Angle.ToString() + "-" +
                                                            m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + 
                                                            m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + wallThickness_local.ToString());
                                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with lateral round taps on minor axis");
                                        }
                                        else
                                        {
                                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                            _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval crossing tee with round straight taps on minor axis");
                                        }
                                    }
                                    else if (m_branch1_Angle != 90.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXVC" + m_branch1_Angle.ToString() + "-" +
                                                            m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + 
                                                            m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with lateral round taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round straight taps on minor axis");
                                    }  
                                }
                                // Branch 2 again takes branch 1's offset, and material and
                                // manufacturer are stamped for every straight-tap outcome.
                                m_branch2_Offset = m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                            
                        }	
                        // Expanded base taps get a fixed ConvertValue(2.3) flare on each branch.
                        // The branch reaches half the outer main width plus ConvertValue(4.0), and
                        // the tee part is the outer diameter plus ConvertValue(6.0), with the
                        // branch centered on it.
                        if (m_branch_Type.Equals("EXPANDED_BASE_TAP") || m_branch_Type.Equals("EXPANDED BASE TAP"))
                        {
                                m_taper1_Length = HvacUtil.ConvertValue(2.3);
                                _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
                                m_taper2_Length = HvacUtil.ConvertValue(2.3);
                                _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
                                m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(4.0);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                m_branch2_Length = m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                                {
                                    m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0) + m_extension_Length;
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = (m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0)) / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);

                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXCTI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round expanded base concentric taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXCT-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round expanded base concentric taps on minor axis");
                                    }
                                }
                                else
                                {
                                    m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0);
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = m_length / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);

                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXCTI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with round expanded base concentric taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXCT-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() );
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round expanded base concentric taps on minor axis");
                                    }
                                }
                                m_branch2_Offset = m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                             
                        }
                        // Radiussed pressed taps get catalog values only when branch 1's diameter
                        // is at most ConvertValue(12.0) and the main height at most
                        // ConvertValue(24.0). Above either limit this block is skipped and no
                        // catalog code is written for it.
                        if ((m_branch_Type.Equals("RADIUSSED_PRESSED_TAP") || m_branch_Type.Equals("RADIUSSED PRESSED TAP")) && (m_branch1_Diameter <= HvacUtil.ConvertValue(12.0) && m_main_Height <= HvacUtil.ConvertValue(24.0)))
                        {
                                m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(1.0);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                m_branch2_Length = m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                                // This case recomputes the extension with a ConvertValue(10.0)
                                // allowance instead of 6 and applies no 4-unit floor. The tee part
                                // is the outer diameter plus ConvertValue(6.0).
                                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                                {
                                    if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                                    {
                                        m_extension_Length = (m_main_Width - m_run_Width) * 0.5 + HvacUtil.ConvertValue(10.0);
                                        m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0) + m_extension_Length;
                                    }
                                    else
                                    {
                                        m_extension_Length = (m_main_Height - m_run_Height) * 0.5 + HvacUtil.ConvertValue(10.0);
                                        m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0) + m_extension_Length;
                                    }
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = (m_branch1_Diameter + HvacUtil.ConvertValue(6.0) + 2.0*wallThickness_local) / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);

                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXPSCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing redcuing tee with round radiussed pressed tap on major axis");
                                    }
                                    else
                                    {
                                         _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXPSC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString());
                                         _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing redcuing tee with round radiussed pressed tap on major axis");
                                    }
                                }
                                else
                                {
                                    m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(6.0);
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = m_length / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);

                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXPSCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_branch1_Diameter.ToString() + "-" + m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with round radiussed pressed tap on major axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXPSC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_branch1_Diameter.ToString() + "-" + m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round radiussed pressed tap on major axis");
                                    }
                                }
                                m_branch2_Offset = m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                        }
                    }
                    else if (m_branch_Axis.Equals("MAJOR"))
                    {
                        if (m_branch_Type.Equals("STRAIGHT_TAP") && m_branch1_Angle == 90.0)
                        {
                                m_branch1_Length = (m_main_Width + 2.0*wallThickness_local) / 2.0 + HvacUtil.ConvertValue(4.0);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                                m_branch2_Length = m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);

                                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                                {
                                    m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(4.0) + m_extension_Length;
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = (m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(4.0)) / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);

                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXMCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing crossing tee with round straight taps on major axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXMC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + 
                                                            m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing crossing tee with round straight taps on major axis");
                                    }
                                }
                                else
                                {
                                    m_length = m_branch1_Diameter + 2.0*wallThickness_local + HvacUtil.ConvertValue(4.0);
                                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                                    m_branch1_Offset = m_length / 2.0;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                                    if (wallThickness_local != 0.0)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXMCI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString() + "-" + wallThickness_local.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with round straight taps on major axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXMC-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_branch1_Diameter.ToString() + "-" + 
                                                            m_branch2_Diameter.ToString());
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with round straight taps on major axis");
                                    }
                                }
                                m_branch2_Offset = m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                                _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                        }          
                    }
                    else
                    {
                        // Reached for a non-empty axis other than MINOR or MAJOR, because
                        // setFittingDefaults only defaults an empty axis. The catalog identity
                        // fields are blanked, including SPECIFICATION.
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                        _bmECObject.SetStringValue("DESCRIPTION", "");
                        _bmECObject.SetStringValue("MANUFACTURER", "");
                        _bmECObject.SetStringValue("SPECIFICATION", "");
                    }
                }
            }
            else
            {
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
            }
        }
        #endregion

        #region Create3DElements
        /// <summary>
        /// Creates a shape instance representing the placement to be sent to BMECAPI
        /// </summary>
        /// <returns>shapeInstance representing the placement</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Set the Surface Area to Zero.
            surfaceArea = 0;

            // Builds the fitting solid as one gathered element made of the main body, both
            // branches and the optional transition. Surface area, symbology, insulation, end
            // preparations and the centerline are added in that order.
            List<ElementHolder> list = new List<ElementHolder>();

            // Setup refreshes every dimension field and port before any geometry is built from
            // them.
            Setup();

            // Main and run ends are described with the rectangular end shape, using the oval width
            // as Width and its height as Depth.
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width;
            mainEnd.Depth = m_main_Height;
            mainEnd.Shape = BMdEndShape.Rectangular;
            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width;
            runEnd.Depth = m_run_Height;
            runEnd.Shape = BMdEndShape.Rectangular;

            BMGatheredElement geom = _app.CreateGatheredElement();
            geom.isHVAC = true;
            geom.Cursor.Initialize();
            geom.Cursor.Location = DPoint3d.Zero;
            // The main body runs from the origin for the tee part only, m_length minus
            // m_extension_Length, with the same main end at both ends.
            geom.AddSurface(mainEnd, mainEnd, DPoint3d.Zero, BMdGraphicsType.Geometry, BMdComponentType.Main, m_length - m_extension_Length);
            geom.Cursor.Location = DPoint3d.Zero;
            // The body set is saved with a reference point half the main width from the origin
            // along the cursor's Z direction.
            geom.SaveBodySet(geom.Cursor.TranslatePointByDirection(geom.Cursor.Location, BMdCursorDirection.Z, mainEnd.Width / 2.0), 0);

            // The branch base is the diameter plus twice the taper, and its far end is the plain
            // diameter. For every type except expanded base the taper is zero, so the branch is a
            // straight cylinder.
            BMechEndData branchEnd1 = new BMechEndData();
            branchEnd1.Width = m_branch1_Diameter + m_taper1_Length * 2;
            branchEnd1.Depth = branchEnd1.Width;
            branchEnd1.Shape = BMdEndShape.Circular;
            BMechEndData branchEnd1End = new BMechEndData();
            branchEnd1End.Width = m_branch1_Diameter;
            branchEnd1End.Depth = branchEnd1End.Width;
            branchEnd1End.Shape = BMdEndShape.Circular;
            DPoint3d point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // The branch starts on the flat face rather than the centerline. extension =
            // halfFlat/tanθ is its shift along X, and dist = halfFlat/sinθ is the centerline
            // length already used up. Example: half flat 5 at 90° gives extension 0 and dist 5; at
            // 45° it gives extension 5 and dist ≈ 7.07.
            double extension = m_half_Flat * Math.Tan(Angle.DegreesToRadians(90.0 - m_branch1_Angle));
            double dist = Math.Sqrt(m_half_Flat * m_half_Flat + extension * extension);

            geom.Cursor.Initialize();
            // MINOR branches start at Y = -halfFlat on the flat face. A boot tap becomes a
            // rectangular base of width D + (L - halfFlat) and depth D, and both its surface
            // origin and the cursor X are shifted by the boot offset.
            if (m_branch_Axis.Equals("MINOR"))
            {
                geom.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(-m_branch1_Angle));
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    point = DPoint3d.FromXYZ(0.0, m_boot_Tap1_Offset, 0.0);
                    branchEnd1.Width = m_branch1_Diameter + (m_branch1_Length - m_half_Flat);
                    branchEnd1.Depth = m_branch1_Diameter;
                    branchEnd1.Shape = BMdEndShape.Rectangular;
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_boot_Tap1_Offset, -m_half_Flat, 0.0);
                }
                else
                {
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset + extension, -m_half_Flat, 0.0);
                }
            }
            else
            {
                // MAJOR branches start at Z = -halfFlat and are rotated about the cursor's Z
                // direction with the positive angle.
                geom.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(m_branch1_Angle));
                geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset + extension, 0.0, -m_half_Flat);
            }
            // The branch length is shortened by dist, so the branch end stays at m_branch1_Length
            // from the main centerline.
            geom.AddSurface(branchEnd1, branchEnd1End, point, BMdGraphicsType.Geometry, BMdComponentType.Main, m_branch1_Length - dist);
            geom.SaveBodySet(geom.Cursor.Location, 0);

            // Branch 2 end data is rebuilt from the branch 1 variables. Shape is set back to
            // circular because a boot tap may have switched branch 1's base to rectangular.
            BMechEndData branchEnd2 = branchEnd1;
            branchEnd2.Width = m_branch2_Diameter + m_taper2_Length * 2;
            branchEnd2.Depth = branchEnd2.Width;
            branchEnd2.Shape = BMdEndShape.Circular;
            BMechEndData branchEnd2End = branchEnd1End;
            branchEnd2End.Width = m_branch2_Diameter;
            branchEnd2End.Depth = branchEnd2End.Width;
            branchEnd2End.Shape = BMdEndShape.Circular;
            point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            extension = m_half_Flat * Math.Tan(Angle.DegreesToRadians(90.0 - m_branch2_Angle));
            dist = Math.Sqrt(m_half_Flat * m_half_Flat + extension * extension);

            // Branch 2 mirrors branch 1 on the positive side with opposite rotation signs, and its
            // boot shift is applied in negative Y.
            geom.Cursor.Initialize();
            if (m_branch_Axis.Equals("MINOR"))
            {
                geom.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(m_branch2_Angle));
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    point = DPoint3d.FromXYZ(0.0, -m_boot_Tap2_Offset, 0.0);
                    branchEnd2.Width = m_branch2_Diameter + (m_branch2_Length - m_half_Flat);
                    branchEnd2.Depth = m_branch2_Diameter;
                    branchEnd2.Shape = BMdEndShape.Rectangular;
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_boot_Tap2_Offset, m_half_Flat, 0.0);
                }
                else
                {
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset + extension, m_half_Flat, 0.0);
                }
            }
            else
            {
                geom.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-m_branch2_Angle));
                geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset + extension, 0.0, m_half_Flat);
            }
            geom.AddSurface(branchEnd2, branchEnd2End, point, BMdGraphicsType.Geometry, BMdComponentType.Main, m_branch2_Length - dist);
            geom.SaveBodySet(geom.Cursor.Location, 0);

            // The transition from main to run size fills the last m_extension_Length of the
            // fitting. It is skipped when the extension is zero, for example when both ends have
            // the same size.
            if (m_extension_Length > 0.0)
            {
                geom.Cursor.Initialize();
                geom.Cursor.Location = DPoint3d.FromXYZ(m_length - m_extension_Length, 0.0, 0.0);
                geom.AddSurface(mainEnd, runEnd, DPoint3d.Zero, BMdGraphicsType.Geometry, BMdComponentType.Main, m_extension_Length);
            }
            // Surface area is accumulated from the finished element, which is why it is reset to
            // zero at the start.
            list.Add(geom.Create());
            CalculateOutsideSurfaceArea(geom.SurfaceArea);

            SetTypeAndSymbology(ref list, BMdGraphicsType.Geometry);

            // Insulation is built only for a non-zero thickness. End preparations are always
            // added, and the centerline is added only when _addcenterline is set.
            if (_insulationThickness != 0.0)
            {
                List<ElementHolder> insulations = CreateInsulation();

                if (insulations != null)
                {
                    list.AddRange(insulations);
                }
            }

            list.AddRange(CreateHvacEndPreps());

            if (_addcenterline)
            {
                list.AddRange(CreateCenterLine());
            }

            return (list);
        }

        /// <summary>
        /// Create the Insulation Elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Repeats the Create3DElements geometry with every cross-section grown by twice the
            // insulation thickness, while lengths and positions stay the same. Unlike the solid it
            // does not set isHVAC or add surface area, and the result is tagged as insulation.
            List<ElementHolder> list = new List<ElementHolder>();

            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width + _insulationThickness * 2;
            mainEnd.Depth = m_main_Height + _insulationThickness * 2;
            mainEnd.Shape = BMdEndShape.Rectangular;
            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width + _insulationThickness * 2;
            runEnd.Depth = m_run_Height + _insulationThickness * 2;
            runEnd.Shape = BMdEndShape.Rectangular;

            BMGatheredElement geom = _app.CreateGatheredElement();
            geom.Cursor.Initialize();
            geom.Cursor.Location = DPoint3d.Zero;
            geom.AddSurface(mainEnd, mainEnd, DPoint3d.Zero, BMdGraphicsType.Geometry, BMdComponentType.Main, m_length - m_extension_Length);
            geom.Cursor.Location = DPoint3d.Zero;
            geom.SaveBodySet(geom.Cursor.TranslatePointByDirection(geom.Cursor.Location, BMdCursorDirection.Z, mainEnd.Width / 2.0), 0);

            BMechEndData branchEnd1 = new BMechEndData();
            // The tapered base, the branch end and the boot rectangle each gain the same
            // 2·thickness. Example: diameter 8 with thickness 1 gives a 10 branch end.
            branchEnd1.Width = m_branch1_Diameter + m_taper1_Length * 2 + _insulationThickness * 2;
            branchEnd1.Depth = branchEnd1.Width;
            branchEnd1.Shape = BMdEndShape.Circular;
            BMechEndData branchEnd1End = new BMechEndData();
            branchEnd1End.Width = m_branch1_Diameter + _insulationThickness * 2;
            branchEnd1End.Depth = branchEnd1End.Width;
            branchEnd1End.Shape = BMdEndShape.Circular;
            DPoint3d point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            double extension = m_half_Flat * Math.Tan(Angle.DegreesToRadians(90.0 - m_branch1_Angle));
            double dist = Math.Sqrt(m_half_Flat * m_half_Flat + extension * extension);
            geom.Cursor.Initialize();
            if (m_branch_Axis.Equals("MINOR"))
            {
                geom.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(-m_branch1_Angle));
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    point = DPoint3d.FromXYZ(0.0, m_boot_Tap1_Offset, 0.0);
                    branchEnd1.Width = m_branch1_Diameter + (m_branch1_Length - m_half_Flat) + _insulationThickness * 2;
                    branchEnd1.Depth = m_branch1_Diameter + _insulationThickness * 2;
                    branchEnd1.Shape = BMdEndShape.Rectangular;
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_boot_Tap1_Offset, -m_half_Flat, 0.0);
                }
                else
                {
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset + extension, -m_half_Flat, 0.0);
                }
            }
            else
            {
                geom.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(m_branch1_Angle));
                geom.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset + extension, 0.0, -m_half_Flat);
            }
            geom.AddSurface(branchEnd1, branchEnd1End, point, BMdGraphicsType.Geometry, BMdComponentType.Main, m_branch1_Length - dist);
            geom.SaveBodySet(geom.Cursor.Location, 0);

            // Branch 2 insulation ends are rebuilt from the branch 1 variables, with the shape
            // reset to circular exactly as in the solid.
            BMechEndData branchEnd2 = branchEnd1;
            branchEnd2.Width = m_branch2_Diameter + m_taper2_Length * 2 + _insulationThickness * 2;
            branchEnd2.Depth = branchEnd2.Width;
            branchEnd2.Shape = BMdEndShape.Circular;
            BMechEndData branchEnd2End = branchEnd1End;
            branchEnd2End.Width = m_branch2_Diameter + _insulationThickness * 2;
            branchEnd2End.Depth = branchEnd2End.Width;
            branchEnd2End.Shape = BMdEndShape.Circular;
            point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            extension = m_half_Flat * Math.Tan(Angle.DegreesToRadians(90.0 - m_branch2_Angle));
            dist = Math.Sqrt(m_half_Flat * m_half_Flat + extension * extension);
            geom.Cursor.Initialize();
            if (m_branch_Axis.Equals("MINOR"))
            {
                geom.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(m_branch2_Angle));
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    point = DPoint3d.FromXYZ(0.0, -m_boot_Tap2_Offset, 0.0);
                    branchEnd2.Width = m_branch2_Diameter + (m_branch2_Length - m_half_Flat) + _insulationThickness * 2;
                    branchEnd2.Depth = m_branch2_Diameter + _insulationThickness * 2;
                    branchEnd2.Shape = BMdEndShape.Rectangular;
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_boot_Tap2_Offset, m_half_Flat, 0.0);
                }
                else
                {
                    geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset + extension, m_half_Flat, 0.0);
                }
            }
            else
            {
                geom.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-m_branch2_Angle));
                geom.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset + extension, 0.0, m_half_Flat);
            }
            geom.AddSurface(branchEnd2, branchEnd2End, point, BMdGraphicsType.Geometry, BMdComponentType.Main, m_branch2_Length - dist);
            geom.SaveBodySet(geom.Cursor.Location, 0);
            if (m_extension_Length > 0.0)
            {
                geom.Cursor.Initialize();
                geom.Cursor.Location = DPoint3d.FromXYZ(m_length - m_extension_Length, 0.0, 0.0);
                geom.AddSurface(mainEnd, runEnd, DPoint3d.Zero, BMdGraphicsType.Geometry, BMdComponentType.Main, m_extension_Length);
            }

            list.Add(geom.Create());

            if (list != null)
            {
                SetTypeAndSymbology(ref list, BMdGraphicsType.Insulation);
            }

            return (list);
        }

        /// <summary>
        /// This method creates the center line for all the ports
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> CreateCenterLine()
        {
            // Draws three lines: main port to run port, and from the main axis at each branch
            // offset out to that branch's port. It relies on Setup having set all four port
            // fields.
            List<ElementHolder> list = new List<ElementHolder>();

            list.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            DPoint3d pt = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);
            list.Add(_app.CreateLineElement(pt, branchPort1.Location));
            pt = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            list.Add(_app.CreateLineElement(pt, branchPort2.Location));

            if (list != null)
            {
                SetTypeAndSymbology(ref list, BMdGraphicsType.Centerline);
            }

            return (list);
        }
        #endregion

        #region setFittingDefaults
        /// <summary>
        /// This method gets the default values of the properties from the BMEC API
        /// And set the values to the properties of the concrete class
        /// </summary>
        public void setFittingDefaults()
        {
            // Loads every dimension, then corrects it in a fixed order: string normalization,
            // taper clearing, angle clamps, size floors, oval aspect fixes, half flat, extension,
            // and branch 1 then branch 2 validation. Each correction is written back to the EC
            // object, and the optional catalog override runs last.
            double lowestDimension = Branch.LowestDimension;
            double lowestAngle = Branch.LowestAngle;
            double imperialMinFillet = HvacUtil.ConvertValue(0.01);

            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            // Angles start at 90 and are replaced from the EC object only for straight taps
            // further down.
            m_branch1_Angle = 90.0;
            m_branch1_Diameter = _bmECObject.GetDoubleValue("BRANCH1_DIAMETER");
            m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            m_branch1_Offset = _bmECObject.GetDoubleValue("BRANCH1_OFFSET");
            m_taper1_Length = _bmECObject.GetDoubleValue("BRANCH1_TAPER_LENGTH");
            m_branch2_Angle = 90.0;
            m_branch2_Diameter = _bmECObject.GetDoubleValue("BRANCH2_DIAMETER");
            m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
            m_branch2_Offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
            m_taper2_Length = _bmECObject.GetDoubleValue("BRANCH2_TAPER_LENGTH");
            // The absolute value turns a negative stored length into a positive one before
            // validation.
            m_length = Math.Abs(_bmECObject.GetDoubleValue("LENGTH"));

            // These four derived values are reset on every call and rebuilt below from the current
            // sizes.
            m_extension_Length = 0.0;
            m_half_Flat = 0.0;
            m_boot_Tap1_Offset = 0.0;
            m_boot_Tap2_Offset = 0.0;

            m_branch_Axis = GetPropertyAsString("BRANCH_AXIS", false);
            if (m_branch_Axis == "")
            {
                m_branch_Axis = "MINOR";
            }
            // Upper-casing makes axis tests such as "MINOR" and "MAJOR" case-insensitive for
            // stored values.
            m_branch_Axis = m_branch_Axis.ToUpper();

            m_branch_Type = GetPropertyAsString("BRANCH_TYPE", false);
            if (m_branch_Type == "")
            {
                m_branch_Type = "STRAIGHT_TAP";
            }

            m_branch_Type = m_branch_Type.ToUpper();

            // Spaces become underscores, so a stored "Boot Tap" becomes BOOT_TAP, the only
            // spelling the geometry code tests for.
            if (m_branch_Type.Contains(" "))
            {
                m_branch_Type = m_branch_Type.Replace(" ", "_");
            }

            // A boot tap on the major axis is not supported here. It becomes a straight tap, and
            // that choice is written back in its display form.
            if (m_branch_Axis.Equals("MAJOR") && m_branch_Type.Equals("BOOT_TAP"))
            {
                m_branch_Type = "STRAIGHT_TAP";
                _bmECObject.SetStringValue("BRANCH_TYPE", "Straight Tap");
            }

            // Only expanded base taps keep a taper. Any positive stored taper for another type is
            // zeroed and written back.
            if (!m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                // clear taper
                if (m_taper1_Length > 0.0)
                {
                    m_taper1_Length = 0.0;
                    _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
                }
                if (m_taper2_Length > 0.0)
                {
                    m_taper2_Length = 0.0;
                    _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
                }
            }

            if (m_branch_Type.Equals("STRAIGHT_TAP"))
            {
                // The straight-tap angle is capped at 90 and raised to Branch.LowestAngle when
                // lower. Example: 120 becomes 90, and each correction is written back.
                m_branch1_Angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
                if (m_branch1_Angle > 90)
                {
                    m_branch1_Angle = 90.0;
                    _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }
                if (m_branch1_Angle < lowestAngle)
                {
                    m_branch1_Angle = lowestAngle;
                    _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }

                m_branch2_Angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
                if (m_branch2_Angle > 90)
                {
                    m_branch2_Angle = 90.0;
                    _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
                if (m_branch2_Angle < lowestAngle)
                {
                    m_branch2_Angle = lowestAngle;
                    _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
            }
            else
            {
                // Non-straight taps store 90 for both angles, so the EC object matches the fixed
                // geometry.
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
            }

            // Every main and run size is raised to Branch.LowestDimension when smaller.
            if (m_main_Width < lowestDimension)
            {
                m_main_Width = lowestDimension;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            if (m_main_Height < lowestDimension)
            {
                m_main_Height = lowestDimension;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }


            if (m_run_Width < lowestDimension)
            {
                m_run_Width = lowestDimension;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            if (m_run_Height < lowestDimension)
            {
                m_run_Height = lowestDimension;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // If the main width and height are within 0.001, the height is moved
            // ConvertValue(0.01) away from the width so the section keeps a flat side. Example:
            // 12x12 is not taller than wide, so the height becomes 12 minus that amount.
            if (Math.Abs(m_main_Height - m_main_Width) < 0.001)
            {
                if (m_main_Height > m_main_Width)
                {
                    m_main_Height = m_main_Width + imperialMinFillet;
                }
                else
                {
                    m_main_Height = m_main_Width - imperialMinFillet;
                }
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            // The run uses the fillet amount as its tolerance and picks the nudge direction from
            // the main section's shape, so its aspect follows the main.
            if (Math.Abs(m_run_Height - m_run_Width) < imperialMinFillet)
            {
                if (m_main_Height > m_main_Width)
                {
                    m_run_Height = m_run_Width + imperialMinFillet;
                }
                else
                {
                    m_run_Height = m_run_Width - imperialMinFillet;
                }
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // If the main is wider than tall but the run is taller than wide, the run height is
            // set just below the run width. The next block handles the reverse case.
            if (m_main_Width > m_main_Height && m_run_Width < m_run_Height)
            {
                m_run_Height = m_run_Width - imperialMinFillet;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            if (m_main_Width < m_main_Height && m_run_Width > m_run_Height)
            {
                m_run_Height = m_run_Width + imperialMinFillet;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // The half flat is taken across the face the branches attach to: width minus height
            // for MINOR, height minus width for MAJOR. Example: a 20x10 main on MINOR gives 5, and
            // a main that is not longer on that side gives 0.
            if (m_branch_Axis.Equals("MINOR"))
            {
                if (m_main_Width > m_main_Height)
                {
                    m_half_Flat = (m_main_Width - m_main_Height) * 0.5;
                }
            }
            else
            {
                if (m_main_Height > m_main_Width)
                {
                    m_half_Flat = (m_main_Height - m_main_Width) * 0.5;
                }
            }

            string manufacturer = "";
            // The manufacturer is read only when imperialFlag is set. Otherwise it stays empty and
            // the generic extension rule below applies.
            if (imperialFlag)
            {
                manufacturer = GetPropertyAsString("MANUFACTURER", false);
            }
            if (manufacturer == "Lindab")
            {
                // For the catalog manufacturer the extension is half the larger signed reduction
                // plus a fixed 6.0, floored at ConvertValue(4.0) when positive. Equal sizes leave
                // it at zero.
                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                {
                    if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                    {
                        m_extension_Length = Math.Abs(m_main_Width - m_run_Width) * 0.5 + 6.0;
                    }
                    else
                    {
                        m_extension_Length = Math.Abs(m_main_Height - m_run_Height) * 0.5 + 6.0;
                    }

                    if (m_extension_Length > 0.001 && m_extension_Length < HvacUtil.ConvertValue(4.0))
                    {
                        m_extension_Length = HvacUtil.ConvertValue(4.0);
                    }
                }
            }
            else
            {
                // The generic extension is the larger absolute size difference. Example: main
                // 20x10 and run 14x8 give max(6, 2) = 6, and equal sizes give 0, so no transition
                // is drawn.
                m_extension_Length = Math.Abs(m_main_Width - m_run_Width);
                if (Math.Abs(m_main_Height - m_run_Height) > m_extension_Length)
                {
                    m_extension_Length = Math.Abs(m_main_Height - m_run_Height);
                }
            }

            #region Branch1 Properties Validation
            // A negative taper is treated as none and written back as zero.
            if (m_taper1_Length < 0.0)
            {
                m_taper1_Length = 0.0;
                _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
            }

            if (m_branch1_Diameter < lowestDimension)
            {
                m_branch1_Diameter = lowestDimension;
                _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
            }

            // The validator treats the main dimension the branch crosses as PipeDia: width for
            // MINOR, height for MAJOR. The branch diameter is capped at the other dimension so the
            // branch fits on the face.
            HvacRoundTeeValidation hvacRoundTeeValidation = new HvacRoundTeeValidation();
            if (m_branch_Axis.Equals("MINOR"))
            {
                hvacRoundTeeValidation.PipeDia = m_main_Width;
                if (m_branch1_Diameter > m_main_Height)
                {
                    m_branch1_Diameter = m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
                }
            }
            else
            {
                hvacRoundTeeValidation.PipeDia = m_main_Height;
                if (m_branch1_Diameter > m_main_Width)
                {
                    m_branch1_Diameter = m_main_Width;
                    _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
                }
            }

            hvacRoundTeeValidation.BranchDia = m_branch1_Diameter;
            hvacRoundTeeValidation.BranchAngle = m_branch1_Angle;
            // The branch length must reach the validator's minimum plus Branch.LowestLength. A
            // short value is nudged by 0.004 and rounded to two decimals. Example: a limit of
            // 7.123 becomes 7.13, while 7.1 stays 7.10.
            double lowLimit = hvacRoundTeeValidation.CalculateBranchLengthLowLimit(0.0) + (Branch.LowestLength);
            if (m_branch1_Length < lowLimit)
            {
                m_branch1_Length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            }
            // The validator now carries pipe size, branch size, angle and length for the length
            // and offset checks that follow.
            hvacRoundTeeValidation.BranchLength = m_branch1_Length;

            double taperRatio;
            double maxBranchSize;
            bool taperAdjusted;
            double lengthRatio;
            double adjustedTaper;
            if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                // With a flat face the taper is scaled by (L - halfFlat)/L to the part of the
                // branch outside the flat. Example: taper 2, length 20 and half flat 5 give 1.5.
                taperRatio = m_taper1_Length / m_branch1_Length;
                if (m_half_Flat > 0.0 && m_taper1_Length > 0.0)
                {
                    m_taper1_Length = taperRatio * (m_branch1_Length - m_half_Flat);
                }

                if (m_branch_Axis.Equals("MINOR"))
                {
                    maxBranchSize = m_main_Height;
                }
                else
                {
                    maxBranchSize = m_main_Width;
                }
                taperAdjusted = false;
                // If the flared base is wider than the face, the taper is cut to half the leftover
                // width, or removed when the diameter alone already fills the face.
                if (m_branch1_Diameter + m_taper1_Length * 2 > maxBranchSize)
                {
                    if (m_branch1_Diameter > maxBranchSize)//D > H
                    {
                        m_branch1_Diameter = maxBranchSize;//D = H
                        _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
                        hvacRoundTeeValidation.BranchDia = m_branch1_Diameter;
                        m_taper1_Length = 0.0;
                        _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
                    }
                    else//D <= H
                    {
                        m_taper1_Length = (maxBranchSize - m_branch1_Diameter) * 0.5;
                        if (m_half_Flat > 0.0)
                        {
                            // The stored taper is multiplied by L/(L - halfFlat), the inverse of
                            // the scaling above, so the next call reads it back to the same
                            // clamped value. Example: face 10 and diameter 8 give a taper of 1,
                            // stored as 1.333 when L is 20 and half flat is 5.
                            lengthRatio = m_branch1_Length / (m_branch1_Length - m_half_Flat);
                            adjustedTaper = m_taper1_Length * lengthRatio;
                            _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", adjustedTaper);
                            hvacRoundTeeValidation.TaperLength = adjustedTaper;
                            taperAdjusted = true;
                        }
                        else
                        {
                            _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
                        }
                    }
                }
                if (!taperAdjusted)
                {
                    hvacRoundTeeValidation.TaperLength = m_taper1_Length;
                }
            }
            else
            {
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    // For boot taps the validator gets the boot's length beyond the main's half
                    // size, and the boot offset is half the branch length outside the flat face.
                    hvacRoundTeeValidation.BootLength = m_branch1_Length - hvacRoundTeeValidation.PipeDia / 2;
                    m_boot_Tap1_Offset = (m_branch1_Length - m_half_Flat) * 0.5;
                }
            }

            // The total length must cover the validator's minimum for this branch plus the
            // extension and the main and run clearances. TeeLength then excludes the extension.
            lowLimit = hvacRoundTeeValidation.CalculateLengthLowLimit(m_extension_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            hvacRoundTeeValidation.TeeLength = m_length - m_extension_Length;

            // The lowest allowed branch offset is the validator's limit plus the main-side
            // clearance. A smaller offset is raised using the same nudge-and-round rule.
            double center_calculation = hvacRoundTeeValidation.CalculateBranchOffsetLowLimit(0.0) + (Branch.LowestMainDistance);
            if (m_branch1_Offset < center_calculation)
            {
                m_branch1_Offset = Math.Round(center_calculation + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
            }

            // When the lowest offset exceeds the highest, no offset fits, so the fitting is
            // lengthened by the rounded gap and the upper limit is raised by the same amount.
            double upperLimit = hvacRoundTeeValidation.CalculateBranchOffsetUpperLimit(0.0) - Branch.LowestRunDistance; //calculates HeightWise limit
            if (center_calculation > upperLimit) //Since it cannot increase the breath or thickness based on Limits 
            {
                m_length += Math.Round(center_calculation - upperLimit + 0.004, 2); //Increasing the Length
                _bmECObject.SetDoubleValue("LENGTH", m_length);
                hvacRoundTeeValidation.TeeLength = m_length - m_extension_Length;
                upperLimit += Math.Round(center_calculation - upperLimit + 0.004, 2); //Calculate Height wise limit Again
            }

            // An offset past the upper limit is pulled back to it, using the nudge-and-round rule.
            if (m_branch1_Offset > upperLimit)
            {
                m_branch1_Offset = Math.Round(upperLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
            }

            // The length is checked again after the offset adjustments, using the same limit as
            // before.
            lowLimit = hvacRoundTeeValidation.CalculateLengthLowLimit(m_extension_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            #endregion

            #region Branch2 Properties Validation
            if (m_taper2_Length < 0.0)
            {
                m_taper2_Length = 0.0;
                _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
            }

            if (m_branch2_Diameter < lowestDimension)
            {
                m_branch2_Diameter = lowestDimension;
                _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", m_branch2_Diameter);
            }

            // Branch 2 gets a fresh validator so branch 1's taper or boot settings do not carry
            // over. m_length is shared, so branch 2's checks can only lengthen what branch 1
            // settled.
            hvacRoundTeeValidation = new HvacRoundTeeValidation();

            if (m_branch_Axis.Equals("MINOR"))
            {
                hvacRoundTeeValidation.PipeDia = m_main_Width;
                if (m_branch2_Diameter > m_main_Height)
                {
                    m_branch2_Diameter = m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", m_branch2_Diameter);
                }
            }
            else
            {
                hvacRoundTeeValidation.PipeDia = m_main_Height;
                if (m_branch2_Diameter > m_main_Width)
                {
                    m_branch2_Diameter = m_main_Width;
                    _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", m_branch2_Diameter);
                }
            }

            hvacRoundTeeValidation.BranchDia = m_branch2_Diameter;
            hvacRoundTeeValidation.BranchAngle = m_branch2_Angle;
            // Branch 2's length limit uses its own diameter and angle. Both branches therefore
            // keep independent lengths until a catalog override sets them equal.
            lowLimit = hvacRoundTeeValidation.CalculateBranchLengthLowLimit(0.0) + (Branch.LowestLength);
            if (m_branch2_Length < lowLimit)
            {
                m_branch2_Length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
            }
            hvacRoundTeeValidation.BranchLength = m_branch2_Length;

            // Branch 2's taper follows the same scale, clamp and inverse-scale steps as branch
            // 1's, using its own length.
            if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                double taperRatio2 = m_taper2_Length / m_branch2_Length;
                if (m_half_Flat > 0.0 && m_taper2_Length > 0.0)
                {
                    m_taper2_Length = taperRatio2 * (m_branch2_Length - m_half_Flat);
                }

                double maxBranchSize2;
                if (m_branch_Axis.Equals("MINOR"))
                {
                    maxBranchSize2 = m_main_Height;
                }
                else
                {
                    maxBranchSize2 = m_main_Width;
                }
                bool taperAdjusted2 = false;
                if (m_branch2_Diameter + m_taper2_Length * 2 > maxBranchSize2)
                {
                    if (m_branch2_Diameter > maxBranchSize2)
                    {
                        m_branch2_Diameter = maxBranchSize2;
                        _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", m_branch2_Diameter);
                        hvacRoundTeeValidation.BranchDia = m_branch2_Diameter;
                        m_taper2_Length = 0.0;
                        _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
                    }
                    else
                    {
                        m_taper2_Length = (maxBranchSize2 - m_branch2_Diameter) * 0.5;
                        if (m_half_Flat > 0.0)
                        {
                            double lengthRatio2 = m_branch2_Length / (m_branch2_Length - m_half_Flat);
                            double adjustedTaper2 = m_taper2_Length * lengthRatio2;
                            _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", adjustedTaper2);
                            hvacRoundTeeValidation.TaperLength = adjustedTaper2;
                            taperAdjusted2 = true;
                        }
                        else
                        {
                            _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
                        }
                    }
                }
                if (!taperAdjusted2)
                {
                    hvacRoundTeeValidation.TaperLength = m_taper2_Length;
                }
            }
            else
            {
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    // Branch 2's boot values mirror branch 1's, so each boot shift depends on that
                    // branch's own length.
                    hvacRoundTeeValidation.BootLength = m_branch2_Length - hvacRoundTeeValidation.PipeDia / 2;
                    m_boot_Tap2_Offset = (m_branch2_Length - m_half_Flat) * 0.5;
                }
            }

            // Branch 2's length, offset and upper-limit checks repeat branch 1's sequence. Any
            // lengthening is written to LENGTH again.
            lowLimit = hvacRoundTeeValidation.CalculateLengthLowLimit(m_extension_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            hvacRoundTeeValidation.TeeLength = m_length - m_extension_Length;

            center_calculation = hvacRoundTeeValidation.CalculateBranchOffsetLowLimit(0.0) + (Branch.LowestMainDistance);
            if (m_branch2_Offset < center_calculation)
            {
                m_branch2_Offset = Math.Round(center_calculation + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            }

            upperLimit = hvacRoundTeeValidation.CalculateBranchOffsetUpperLimit(0.0) - Branch.LowestRunDistance; //calculates HeightWise limit
            if (center_calculation > upperLimit) //Since it cannot increase the breath or thickness based on Limits 
            {
                m_length += Math.Round(center_calculation - upperLimit + 0.004, 2); //Increasing the Length
                _bmECObject.SetDoubleValue("LENGTH", m_length);
                hvacRoundTeeValidation.TeeLength = m_length - m_extension_Length;
                upperLimit += Math.Round(center_calculation - upperLimit + 0.004, 2); //Calculate Height wise limit Again
            }

            // Branch 2's offset above the upper limit is clamped with a 0.001 reduction before
            // rounding to two decimals.
            if (m_branch2_Offset > upperLimit)
            {
                m_branch2_Offset = Math.Round(upperLimit - 0.001, 2);
                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            }

            lowLimit = hvacRoundTeeValidation.CalculateLengthLowLimit(m_extension_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            #endregion

            // Only when imperialFlag is set are the validated values overridden with catalog
            // rules. Because this runs last, Setup places the ports from whatever GetLindabValues
            // leaves in the fields.
            if (imperialFlag)
            {
                GetLindabValues();
            }
        }
        #endregion
    }
}
