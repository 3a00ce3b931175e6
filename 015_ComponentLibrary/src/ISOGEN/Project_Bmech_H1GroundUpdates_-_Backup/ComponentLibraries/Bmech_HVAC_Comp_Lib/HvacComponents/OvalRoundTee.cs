/*
 * Builds a parametric oval duct tee with a round branch for the Bentley mechanical HVAC component
 * framework. setFittingDefaults reads the dimensions from the component's EC properties, clamps
 * and normalises them, and writes each correction back. When imperialFlag is set, it then hands
 * over to GetLindabValues, which replaces the geometry with fixed manufacturer values and
 * catalogue codes. Setup calls setFittingDefaults and then places the main, run and branch ports
 * and the placement points from the resulting fields. Create3DElements calls Setup first and
 * sweeps the body, branch and optional reducer from the same fields, then adds insulation, end
 * preparations and a centerline, so these fields are the state all geometry methods share.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// The ports are created in a fixed order: main, run, branch. Setup relies on that order when
    /// it reads them back from _ports by index.
    /// </summary>
    public class OvalRoundTee : HvacComponent
    {
        bool m_initialized = false;
        /// <summary>
        /// Main and run sections are ovals stored as width by height. setFittingDefaults keeps the
        /// width and height of each apart by at least a small amount, so neither section becomes
        /// round.
        /// </summary>
        double m_main_Width;
        double m_main_Height;
        double m_run_Width;
        double m_run_Height;
        double m_branch_Diameter;
        /// <summary>
        /// Overall length along X from the main port to the run port, including any run reducer.
        /// </summary>
        double m_tee_Length;
        /// <summary>
        /// Length of the transition from main size to run size at the run end. It is zero when both
        /// ends match, and the main body is swept only over m_tee_Length minus this value.
        /// </summary>
        double m_run_Reducing_Length;
        /// <summary>
        /// Distance along X from the main port to the point where the branch centerline meets the
        /// main axis.
        /// </summary>
        double m_branch_Offset;
        double m_branch_Length;
        /// <summary>
        /// Extra radius added on each side of the branch base. setFittingDefaults forces it to zero
        /// for every branch type except EXPANDED_BASE_TAP.
        /// </summary>
        double m_taper_Length;
        /// <summary>
        /// Half of the flat part of the oval on the side the branch leaves from. For example, a
        /// MINOR branch on a 20 by 12 main gives (20 - 12) / 2 = 4. It stays zero when the main is
        /// not longer in the matching dimension.
        /// </summary>
        double m_half_Flat;
        /// <summary>
        /// Uppercased axis name. The geometry code tests only for MINOR, so any other value is
        /// built like MAJOR.
        /// </summary>
        string m_branch_Axis;
        /// <summary>
        /// Uppercased by setFittingDefaults, with spaces turned into underscores, so the geometry
        /// compares against the underscored spellings.
        /// </summary>
        string m_branch_Type;
        double m_boot_Tap_Offset;

        /// <summary>
        /// Branch angle in degrees, measured from the main axis. Only STRAIGHT_TAP keeps a stored
        /// angle; every other type is reset to 90.
        /// </summary>
        double m_angle;

        /// <summary>
        /// The main port faces -X at the origin, the run port faces +X at m_tee_Length, and the
        /// branch port sits at the outer end of the branch centerline.
        /// </summary>
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort;
        protected RoundGasPort branchPort;

        /// <summary>
        /// Creates the three ports with IDs 1 to 3 and registers them in _ports in that order, so
        /// Setup can pick them up again by the same indices.
        /// </summary>
        public OvalRoundTee()
        {
            _discipline = 0;
            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            branchPort = new RoundGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";
 
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }

        /// <summary>
        /// Recomputes every dimension and then places the ports and placement points from the
        /// results. It must run before any geometry is built, which is why Create3DElements calls
        /// it first.
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }
            // base.Setup runs before the ports are read back, because the assignments below must
            // act on the objects it leaves in _ports. Run and branch are read only when exactly
            // three ports are present; otherwise the fields keep the objects they already held.
            base.Setup();

            // An as cast yields null when the entry is not an OvalGasPort, which is why each port
            // assignment below is guarded by a null check.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count == 3)
            {
                runPort = _ports[1] as OvalGasPort;
                branchPort = _ports[2] as RoundGasPort;
            }

            // Port sizes and positions depend on the clamped values, so the defaults must be
            // settled before any port is touched.
            setFittingDefaults();

            if (null != mainPort)
            {
                // The main port sits at the origin pointing back along -X, with local Z as its
                // orientation. The run port mirrors it at the far end of the tee.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
            }
            if (null != runPort)
            {
                runPort.Location = DPoint3d.FromXYZ(m_tee_Length, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
            }

            // The branch end point is the junction at m_branch_Offset plus the branch length
            // projected on the main axis. The rest of the length goes sideways: along -Y for
            // MINOR, along -Z otherwise. For example, a 45 degree branch of length 10 at offset 6
            // ends near X = 13.07 and 7.07 to the side. At 90 degrees the cosine is essentially
            // zero, so X stays at the offset.
            double r = m_angle * Math.PI / 180;
            double cosR = Math.Cos(r);
            double sinR = Math.Sin(r);
            DPoint3d pt3 = DPoint3d.FromXYZ(0, 0, 0);
            pt3.X += m_branch_Offset + m_branch_Length * cosR;

            BMCursor cursor = new BMCursor();
            // The cursor is turned by the same angle about the matching axis, so its columns give
            // the branch port's local frame. Column 0 becomes the port direction and column 2 its
            // orientation, and both are normalised before use.
            if (m_branch_Axis.Equals("MINOR"))
            {
                pt3.Y -= m_branch_Length * sinR;
                cursor.Rotate(BMdCursorDirection.UpDown, -r);
            }
            else
            {
                pt3.Z -= m_branch_Length * sinR;
                cursor.Rotate(BMdCursorDirection.LeftRight, r);
            }
            DVector3d temp = cursor.Orientation.GetColumn(0);
            DVector3d orientation = cursor.Orientation.GetColumn(2);
            orientation.NormalizeInPlace();
            temp.NormalizeInPlace();

            if (null != branchPort)
            {
                branchPort.Location = pt3;
                branchPort.Orientation = orientation;
                branchPort.Direction = temp;
                branchPort.Diameter = m_branch_Diameter;
            }

            // Placement points are rebuilt on every Setup call. The list holds the three ports in
            // ID order, followed by a non-port point where the branch centerline meets the main
            // axis.
            _placementPoints.Clear();
            PlacementPoint p1 = new PlacementPoint(mainPort);
            p1.IsPort = true;
            _placementPoints.Add(p1);
            PlacementPoint p2 = new PlacementPoint(runPort);
            p2.IsPort = true;
            _placementPoints.Add(p2);
            PlacementPoint p3 = new PlacementPoint(branchPort);
            p3.IsPort = true;
            _placementPoints.Add(p3);
            pt3 = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            PlacementPoint p4 = new PlacementPoint(pt3);
            p4.IsPort = false;
            _placementPoints.Add(p4);
        }

        /// <summary>
        /// Acts only when the current spec name contains the keyword tested below; the test ignores
        /// case because both sides are lowercased. A doublewall spec then forces COMPONENT_TYPE to
        /// DOUBLEWALL_ONE unless the stored type already mentions double, and a singlewall spec
        /// does the same with SINGLEWALL. Any other spec name leaves COMPONENT_TYPE unchanged.
        /// </summary>
        private void checkContructionConfiguration()
        {
            BMECApi api = BMECApi.Instance;
            String spec = api.CurrentSpecName;
            if (spec.ToLower().Contains("lindab"))
            {
                if (spec.ToLower().Contains("doublewall"))
                {
                    String st = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!st.ToLower().Contains("double"))
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                }
                else if (spec.ToLower().Contains("singlewall"))
                {
                    String st = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!st.ToLower().Contains("single"))
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                }
            }
        }

        /// <summary>
        /// Gives all three ports the male HVAC end preparation. Main and run use a fixed length of
        /// 2.0, and the branch takes whatever Get_ConnectionLength returns for its diameter. It is
        /// called only from the manufacturer path in GetLindabValues.
        /// </summary>
        private void SetEndprepValues()
        {
            mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2.0;

            runPort.EndPreparation = "HVAC_MALE_END";
            runPort.EndPreparationLength = 2.0;

            branchPort.EndPreparation = "HVAC_MALE_END";
            branchPort.EndPreparationLength = Get_ConnectionLength(m_branch_Diameter);
        }

        /// <summary>
        /// Replaces the generic dimensions with fixed manufacturer geometry when the specification
        /// names one of the two wall-type specs tested below. It writes LENGTH, BRANCH_OFFSET,
        /// BRANCH_LENGTH, TAPER_LENGTH, DEVICE_TYPE_CODE, DESCRIPTION and MANUFACTURER back to the
        /// object. It runs at the end of setFittingDefaults, so its values overwrite the clamped
        /// ones and are what Setup then uses to place the ports.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi ecapi = BMECApi.Instance;
            String spec = "";
            spec = GetPropertyAsString("SPECIFICATION", false);
            // A null property stops the method here with nothing changed. A non-empty value
            // becomes the API's current spec name, which is shared state read by
            // checkContructionConfiguration. An empty value falls back to that current name.
            if (spec == null)
                return;
            else if (spec != "")
                ecapi.CurrentSpecName = spec;
            else
                spec = ecapi.CurrentSpecName;

            checkContructionConfiguration();

            // Names containing safe are excluded even when they also contain a wall-type keyword;
            // such names leave every property as setFittingDefaults left it. Names with neither
            // keyword only get DEVICE_TYPE_CODE cleared.
            if ((spec.ToLower().Contains("lindab-singlewall") || spec.ToLower().Contains("lindab-doublewall")) && !spec.ToLower().Contains("safe"))
            {
                SetEndprepValues();
                // The reducer length is half of the larger reduction, chosen by comparing the
                // signed width and height changes, plus HvacUtil.ConvertValue(6). It is never less
                // than HvacUtil.ConvertValue(4). For example, a 20 by 12 main with a 16 by 10 run
                // compares 4 with 2, giving (20 - 16) * 0.5 = 2 plus the converted 6.
                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                {
                    if ((m_main_Width - m_run_Width) > (m_main_Height - m_run_Height))
                        m_run_Reducing_Length = (m_main_Width - m_run_Width) * 0.5 + HvacUtil.ConvertValue(6);
                    else
                        m_run_Reducing_Length = (m_main_Height - m_run_Height) * 0.5 + HvacUtil.ConvertValue(6);
                    if (m_run_Reducing_Length < HvacUtil.ConvertValue(4))
                        m_run_Reducing_Length = HvacUtil.ConvertValue(4);
                }

                _bmECObject.SetStringValue("SPECIFICATION", spec);
                // Wall thickness is added on both sides, as 2 * thickness, to each outer dimension
                // below. A nonzero thickness also selects the double-wall codes and descriptions.
                double thickness = GetWallThickness();
                // Converted to radians for the trigonometry in the lateral formulas. The 90 degree
                // tests still compare m_angle in degrees exactly; this works because
                // setFittingDefaults stores 90.0 for every non-straight tap and clamps straight
                // taps to at most 90.
                double angle = Bentley.Geometry.Angle.DegreesToRadians(m_angle);

                #region MINOR AXIS

                if (m_branch_Axis.Equals("MINOR"))
                {
                    // For a 90 degree straight tap, the unreduced part of the tee is the outer
                    // branch diameter plus HvacUtil.ConvertValue(4), with the branch centred on it
                    // and any reducer added after it. For example, a diameter of 10, a thickness
                    // of 0.5 and a converted 4 of 4 give a part 15 long and an offset of 7.5.
                    if (m_branch_Type.Equals("STRAIGHT_TAP") || m_branch_Type.Equals("STRAIGHT TAP"))
                    {
                        if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                        {
                            if (m_angle == 90)
                            {
                                m_branch_Length = m_main_Width / 2 + HvacUtil.ConvertValue(2);
                                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                                m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(4) + m_run_Reducing_Length;
                                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                                m_branch_Offset = ((m_branch_Diameter + 2 * thickness) + HvacUtil.ConvertValue(4)) / 2;
                                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                            }
                            else
                            {
                                double base1 = HvacUtil.ConvertValue(2.5);
                                // This works out to base1 + (d + 2t) / (2 tan a) + (W + 2t) / (2
                                // sin a). With a = 60 degrees, base1 = 2.5, d + 2t = 10 and W + 2t
                                // = 12, that is 2.5 + 2.89 + 6.93, about 12.31.
                                m_branch_Length = (base1 * Math.Tan(angle) + (m_branch_Diameter + 2 * thickness) * 0.5) / Math.Tan(angle) + (m_main_Width + 2 * thickness) * 0.5 / Math.Sin(angle);
                                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                                // The length the branch cuts along the main is the outer diameter
                                // divided by sin a. The offset is computed from this length before
                                // the reducer is added, so it is measured within the unreduced
                                // part. With the numbers above and a converted 4 of 4, the length
                                // is 10 / 0.866 + 4 = 15.55 and the offset is 15.55 - (3.46 +
                                // 7.77), about 4.31.
                                m_tee_Length = ((m_branch_Diameter + 2 * thickness) * (1 / Math.Sin(angle))) + HvacUtil.ConvertValue(4);
                                m_branch_Offset = m_tee_Length - ((m_main_Width + 2 * thickness) / 2 / Math.Tan(angle) + m_tee_Length / 2);
                                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                                m_tee_Length = m_tee_Length + m_run_Reducing_Length;
                                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            }

                            if (thickness != 0d)
                            {
                                if (m_angle != 90)
                                {
                                    // Codes are built by string concatenation. Once the left side
                                    // is a string, each number is appended as text, so branch
                                    // diameter and thickness appear as two adjacent numbers rather
                                    // than their sum. m_angle.ToString formats with the current
                                    // culture.
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTVCI" + m_angle.ToString() + "-" + m_main_Width + "-" + m_main_Height + "-" +
                                                               m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing tee with lateral round tap on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTVCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                              m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing tee with round straight tap on minor axis");
                                }
                            }
                            else
                            {
                                if (m_angle != 90)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTVC" + m_angle.ToString() + "-" + m_main_Width + "-" + m_main_Height + "-" +
                                                                m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with lateral round tap on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                               m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with round straight tap on minor axis");
                                }
                            }
                        }
                        else
                        {
                            // Equal main and run sizes use the same formulas without the reducer.
                            // At 90 degrees the branch sits exactly in the middle of the tee.
                            if (m_angle == 90)
                            {
                                // Unlike the reducing case, this branch length uses the outer main
                                // width, including both walls, before the converted 2 is added.
                                m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(4);
                                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                                m_branch_Offset = m_tee_Length / 2;
                                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                                m_branch_Length = ((m_main_Width + 2 * thickness)) / 2 + HvacUtil.ConvertValue(2);
                                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
                            }
                            else
                            {
                                double base1 = HvacUtil.ConvertValue(2.5);
                                m_branch_Length = (base1 * Math.Tan(angle) + (m_branch_Diameter + 2 * thickness) * 0.5) / Math.Tan(angle) + (m_main_Width + 2 * thickness) * 0.5 / Math.Sin(angle);
                                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                                m_tee_Length = ((m_branch_Diameter + 2 * thickness) * (1 / Math.Sin(angle))) + HvacUtil.ConvertValue(4);
                                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                                m_branch_Offset = m_tee_Length - ((m_main_Width + 2 * thickness) / 2 / Math.Tan(angle) + m_tee_Length / 2);
                                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                            }

                            if (thickness != 0d)
                            {
                                if (m_angle != 90)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTVCI" + m_angle.ToString() + "-" + m_main_Width + "-" + m_main_Height + "-" +
                                                               m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with lateral round tap on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                               m_branch_Diameter + thickness);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval tee with round straight tap on minor axis");
                                }
                            }
                            else
                            {
                                if (m_angle != 90)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTVC" + m_angle.ToString() + "-" + m_main_Width + "-" + m_main_Height + "-" +
                                                                m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with lateral round tap on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                               m_branch_Diameter);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with round straight tap on minor axis");
                                }
                            }
                        }
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    }
                    else if (m_branch_Type.Equals("EXPANDED_BASE_TAP") || m_branch_Type.Equals("EXPANDED BASE TAP"))
                    {
                        // The expanded base uses a fixed taper of the converted 1 on each side,
                        // and a branch length of half the outer main width plus the converted 4.
                        // The tee is the outer branch diameter plus the converted 6, with the
                        // branch centred on that part before any reducer is added.
                        m_taper_Length = HvacUtil.ConvertValue(1);
                        _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);

                        m_branch_Length = (m_main_Width + 2 * thickness) / 2 + HvacUtil.ConvertValue(4);
                        _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                        if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6) + m_run_Reducing_Length;
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = (m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6)) / 2;
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTCTI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing tee with round expanded base concentric tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTCT-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with round expanded base concentric tap on minor axis");
                            }
                        }
                        else
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6);
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = m_tee_Length / 2;
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTCTI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval tee with round expanded base concentric tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTCT-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with round expanded base concentric tap on minor axis");
                            }
                        }
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    }
                    else if (m_branch_Type.Equals("BOOT_TAP") || m_branch_Type.Equals("BOOT TAP"))
                    {
                        // A boot tap has no taper. Its tee adds the converted 8, and its offset is
                        // half the outer branch diameter plus the converted 6. With an outer
                        // diameter of 10 and converted values of 6 and 8, the tee is 18 and the
                        // offset 11, two past the middle toward the run.
                        m_taper_Length = 0;
                        _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);

                        m_branch_Length = (m_main_Width + 2 * thickness) / 2 + HvacUtil.ConvertValue(4);
                        _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                        if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(8) + m_run_Reducing_Length;
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = (m_branch_Diameter + 2 * thickness) / 2 + HvacUtil.ConvertValue(6);
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTBSCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing tee with round boot tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTBSC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with round boot tap on minor axis");
                            }
                        }
                        else
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(8);
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = (m_branch_Diameter + 2 * thickness) / 2 + HvacUtil.ConvertValue(6);
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTBSCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval tee with round boot tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTBSC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with round boot tap on minor axis");
                            }
                        }
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    }
                    else if ((m_branch_Type.Equals("RADIUSSED_PRESSED_TAP") || m_branch_Type.Equals("RADIUSSED PRESSED TAP")) && (m_branch_Diameter <= HvacUtil.ConvertValue(12.0) && m_main_Height <= HvacUtil.ConvertValue(24.0) && (m_angle == 90)))
                    {
                        m_taper_Length = 0;
                        _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);

                        m_branch_Length = (m_main_Width + 2 * thickness) / 2 + HvacUtil.ConvertValue(1);
                        _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                        if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6) + m_run_Reducing_Length;
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = (m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6)) / 2;
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTPSCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval reducing tee with round radiussed pressed tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTPSC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with round radiussed pressed tap on minor axis");
                            }
                        }
                        else
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(6);
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = m_tee_Length / 2;
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTPSCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval tee with round radiussed pressed tap on minor axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTPSC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with round radiussed pressed tap on minor axis");
                            }
                        }
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    }
                }

                #endregion //MINOR AXIS

                #region MAJOR AXIS

                else if (m_branch_Axis.Equals("MAJOR"))
                {
                    // On the major axis, only a straight tap at exactly 90 degrees is produced.
                    // Its branch length is half the outer main width plus the converted 4. In the
                    // reducing case, the offset sits the converted 4 beyond half the outer branch
                    // diameter.
                    if (m_branch_Type.Equals("STRAIGHT_TAP") && (m_angle == 90))
                    {
                        m_branch_Length = (m_main_Width + 2 * thickness) / 2 + HvacUtil.ConvertValue(4);
                        _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                        if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(4) + m_run_Reducing_Length;
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                            m_branch_Offset = (m_branch_Diameter + 2 * thickness) / 2 + HvacUtil.ConvertValue(4);
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                // This reducing major-axis code, with a nonzero thickness, appends
                                // only the diameter, without the thickness.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTMCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Doubel Oval reducing tee with round straight tap on major axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTMC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_run_Width + "-" + m_run_Height + "-" + m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with round straight tap on major axis");
                            }
                        }
                        else
                        {
                            m_tee_Length = m_branch_Diameter + 2 * thickness + HvacUtil.ConvertValue(4);
                            _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                            m_branch_Offset = m_tee_Length / 2;
                            _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                            if (thickness != 0d)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTMCI-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter + thickness);
                                _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval tee with round straight tap on major axis");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTMC-" + m_main_Width + "-" + m_main_Height + "-" +
                                                           m_branch_Diameter);
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with round straight tap on major axis");
                            }
                        }
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    }
                    else
                    {
                        // Any other major-axis combination clears the code, description,
                        // manufacturer and specification, including the SPECIFICATION written just
                        // above.
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                        _bmECObject.SetStringValue("DESCRIPTION", "");
                        _bmECObject.SetStringValue("MANUFACTURER", "");
                        _bmECObject.SetStringValue("SPECIFICATION", "");
                    }
                }
                #endregion //MAJOR AXIS
            }
            else if (!spec.ToLower().Contains("lindab-singlewall") && !spec.ToLower().Contains("lindab-doublewall"))
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
        }

        /// <summary>
        /// Setup runs first, so every field, port and placement point reflects the current
        /// properties before geometry is swept. surfaceArea is reset here and then filled by
        /// CalculateOutsideSurfaceArea from the gathered element.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> holders = new List<ElementHolder>();
            this.Setup();

            // Both ends of the main body use the main size, so the body keeps a constant section.
            // The change to the run size happens in the separate reducer below.
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width;
            mainEnd.Depth = m_main_Height;
            mainEnd.Shape = BMdEndShape.RECTANGULAR;

            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width;
            runEnd.Depth = m_run_Height;
            runEnd.Shape = BMdEndShape.RECTANGULAR;

            BMGatheredElement gather = _app.CreateGatheredElement();
            gather.isHVAC = true;
            gather.Cursor.Initialize();
            gather.Cursor.Location = (DPoint3d.Zero);
            // The main body runs from the origin for the tee length minus the reducer, leaving
            // room for the reducer to end at m_tee_Length, where the run port sits.
            gather.AddSurface(mainEnd, mainEnd, DPoint3d.Zero, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_tee_Length - m_run_Reducing_Length);
            gather.Cursor.Location = DPoint3d.Zero;
            gather.SaveBodySet(gather.Cursor.TranslatePointByDirection(gather.Cursor.Location, BMdCursorDirection.LeftRight, mainEnd.Width / 2), 0);

            BMechEndData branchEnd = new BMechEndData();
            // The branch base is wider than the tap by the taper on each side, so an expanded base
            // sweeps from d + 2 * taper down to d. For other types the taper is zero and the
            // branch is a plain cylinder.
            branchEnd.Width = m_branch_Diameter + m_taper_Length * 2;
            branchEnd.Depth = branchEnd.Width;
            branchEnd.Shape = BMdEndShape.ROUND;

            BMechEndData tapEnd = new BMechEndData();
            tapEnd.Width = m_branch_Diameter;
            tapEnd.Depth = m_branch_Diameter;
            tapEnd.Shape = BMdEndShape.ROUND;

            DPoint3d pt3 = DPoint3d.FromXYZ(0, 0, 0);
            // offset and diff move the start of the branch from the main centerline out onto the
            // oval's flat. offset is the shift along the main axis, and diff is the slant distance
            // already covered, which is taken off the swept length. At 90 degrees tan(0) is zero,
            // so diff equals m_half_Flat. At 45 degrees with a half flat of 4, offset is 4 and
            // diff is sqrt(32), about 5.66.
            double offset = (m_half_Flat * Math.Tan(Bentley.Geometry.Angle.DegreesToRadians(90 - m_angle)));
            double diff = Math.Sqrt(m_half_Flat * m_half_Flat + offset * offset);
            gather.Cursor.Initialize();
            if (m_branch_Axis.Equals("MINOR"))
            {
                gather.Cursor.Rotate(BMdCursorDirection.UpDown, Bentley.Geometry.Angle.DegreesToRadians(-m_angle));
                // A minor-axis boot tap gets a rectangular base whose width grows by the branch
                // length beyond the flat. The cursor steps back along X by half of that growth,
                // and the same half is passed as the Y offset of the surface.
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    pt3 = DPoint3d.FromXYZ(0, (m_branch_Length - m_half_Flat) * 0.5, 0);
                    branchEnd.Width = m_branch_Diameter + (m_branch_Length - m_half_Flat);
                    branchEnd.Depth = m_branch_Diameter;
                    branchEnd.Shape = BMdEndShape.RECTANGULAR;
                    gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - (m_branch_Length - m_half_Flat) * 0.5, -m_half_Flat, 0);
                }
                else
                    gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset + offset, -m_half_Flat, 0);
            }
            else
            {
                // Any axis other than MINOR turns the cursor about LeftRight and starts the branch
                // below the main in Z, matching the port placed by Setup.
                gather.Cursor.Rotate(BMdCursorDirection.LeftRight, Bentley.Geometry.Angle.DegreesToRadians(m_angle));
                gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset + offset, 0, -m_half_Flat);
            }
            gather.AddSurface(branchEnd, tapEnd, pt3, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_branch_Length - diff);
            gather.SaveBodySet(gather.Cursor.Location, 0);

            // The reducer from main to run size is swept only when a reducing length exists. It
            // starts where the main body stopped.
            if (m_run_Reducing_Length > 0)
            {
                gather.Cursor.Initialize();
                gather.Cursor.Location = DPoint3d.FromXYZ((m_tee_Length - m_run_Reducing_Length), 0, 0);
                gather.AddSurface(mainEnd, runEnd, DPoint3d.Zero, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_run_Reducing_Length);
            }

            // The body, branch and reducer are combined into one gathered element, so a single
            // holder carries all three. Surface area and symbology are applied to it before
            // insulation, end preparations and the centerline are appended.
            holders.Add(gather.Create());

            CalculateOutsideSurfaceArea(gather.SurfaceArea);
            SetTypeAndSymbology(ref holders, BMdGraphicsType.CENTERLINE);

            // Insulation is added only for a nonzero thickness, and a null result from
            // CreateInsulation is skipped.
            if (_insulationThickness != 0)
            {
                List<ElementHolder> inslulationHolders = CreateInsulation();
                if (inslulationHolders != null)
                    holders.AddRange(inslulationHolders);
            }

            holders.AddRange(CreateHvacEndPreps());
            
            if (_addcenterline)
            {
                List<ElementHolder> centerlineElements = CreateCenterLine();
                holders.AddRange(centerlineElements);
            }

            return holders;
        }

        /// <summary>
        /// Uses the port locations set by Setup, so it depends on a prior Setup call. It draws the
        /// main-to-run axis and a line from the branch junction on that axis out to the branch
        /// port.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> holders = new List<ElementHolder>();
            holders.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            DPoint3d pt3 = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            holders.Add(_app.CreateLineElement(pt3, branchPort.Location));

            if(holders != null)
                SetTypeAndSymbology(ref holders, BMdGraphicsType.INSULATIONCENTERLINE);

            return holders;
        }

        /// <summary>
        /// Repeats the body construction of Create3DElements with every end grown by twice
        /// _insulationThickness. It reads the fields Setup last computed and does not call Setup
        /// itself, so it relies on a prior Setup call, as Create3DElements provides.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> holders = new List<ElementHolder>();

            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width + _insulationThickness * 2;
            mainEnd.Depth = m_main_Height + _insulationThickness * 2;
            mainEnd.Shape = BMdEndShape.RECTANGULAR;

            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width + _insulationThickness * 2;
            runEnd.Depth = m_run_Height + _insulationThickness * 2;
            runEnd.Shape = BMdEndShape.RECTANGULAR;

            BMGatheredElement gather = _app.CreateGatheredElement();
            gather.Cursor.Initialize();
            gather.Cursor.Location = (DPoint3d.Zero);
            gather.AddSurface(mainEnd, mainEnd, DPoint3d.Zero, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_tee_Length - m_run_Reducing_Length);
            gather.Cursor.Location = DPoint3d.Zero;
            gather.SaveBodySet(gather.Cursor.TranslatePointByDirection(gather.Cursor.Location, BMdCursorDirection.LeftRight, mainEnd.Width / 2), 0);

            BMechEndData branchEnd = new BMechEndData();
            // The insulated branch base keeps the taper on top of the insulation, so an expanded
            // base stays that much wider than the insulated tap.
            branchEnd.Width = m_branch_Diameter + _insulationThickness * 2 + m_taper_Length * 2;
            branchEnd.Depth = branchEnd.Width;
            branchEnd.Shape = BMdEndShape.ROUND;

            BMechEndData tapEnd = new BMechEndData();
            tapEnd.Width = m_branch_Diameter + _insulationThickness*2;
            tapEnd.Depth = tapEnd.Width;
            tapEnd.Shape = BMdEndShape.ROUND;

            DPoint3d pt3 = DPoint3d.FromXYZ(0, 0, 0);
            double offset = (m_half_Flat * Math.Tan(Bentley.Geometry.Angle.DegreesToRadians(90 - m_angle)));
            double diff = Math.Sqrt(m_half_Flat * m_half_Flat + offset * offset);
            gather.Cursor.Initialize();
            if (m_branch_Axis.Equals("MINOR"))
            {
                gather.Cursor.Rotate(BMdCursorDirection.UpDown, Bentley.Geometry.Angle.DegreesToRadians(-m_angle));
                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    pt3 = DPoint3d.FromXYZ(0, (m_branch_Length - m_half_Flat) * 0.5, 0);
                    // The insulated boot keeps the same stretch as the bare boot and adds the
                    // insulation on both sides of each dimension.
                    branchEnd.Width = m_branch_Diameter + (m_branch_Length - m_half_Flat) + _insulationThickness* 2;
                    branchEnd.Depth = m_branch_Diameter + _insulationThickness * 2;
                    branchEnd.Shape = BMdEndShape.RECTANGULAR;
                    gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - (m_branch_Length - m_half_Flat) * 0.5, -m_half_Flat, 0);
                }
                else
                    gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset + offset, -m_half_Flat, 0);
            }
            else
            {
                gather.Cursor.Rotate(BMdCursorDirection.LeftRight, Bentley.Geometry.Angle.DegreesToRadians(m_angle));
                gather.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset + offset, 0, -m_half_Flat);
            }
            gather.AddSurface(branchEnd, tapEnd, pt3, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_branch_Length - diff);
            gather.SaveBodySet(gather.Cursor.Location, 0);

            if (m_run_Reducing_Length > 0)
            {
                gather.Cursor.Initialize();
                gather.Cursor.Location = DPoint3d.FromXYZ((m_tee_Length - m_run_Reducing_Length), 0, 0);
                gather.AddSurface(mainEnd, runEnd, DPoint3d.Zero, BMdGraphicsType.CENTERLINE, BMdComponentType.RUN, m_run_Reducing_Length);
            }

            holders.Add(gather.Create());

            if (holders != null)
                SetTypeAndSymbology(ref holders, BMdGraphicsType.INSULATION);
            return holders;
        }

        /// <summary>
        /// Loads every dimension from the EC object and applies the fitting's rules in order:
        /// naming defaults, angle range, minimum sizes, a non-round oval, matching oval
        /// orientation, the reducer length, the branch limits, then the length and offset limits.
        /// Each correction is written back to the same property, so the stored object matches what
        /// the geometry will use. Later steps depend on earlier ones: m_half_Flat uses the final
        /// main size, and the branch length limit uses the clamped diameter.
        /// </summary>
        public void setFittingDefaults()
        {
            double lowestDimension = Branch.LowestDimension;
            double lowestMainDistance = Branch.LowestMainDistance;
            double minDifference = HvacUtil.ConvertValue(0.1);
            double lowestAngle = Branch.LowestAngle;            
            double delta = HvacUtil.ConvertValue(.001);

            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            m_tee_Length = _bmECObject.GetDoubleValue("LENGTH");
            m_branch_Offset = _bmECObject.GetDoubleValue("BRANCH_OFFSET");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_taper_Length = _bmECObject.GetDoubleValue("TAPER_LENGTH");
            // Values that are not stored start from fixed defaults on every call: 90 degrees, no
            // reducer, no boot offset and no flat. Nothing from an earlier call carries over in
            // these fields.
            m_angle = 90.0d;
            m_run_Reducing_Length = 0.0d;
            m_boot_Tap_Offset = 0.0d;
            m_half_Flat = 0.0d;
            // An empty axis or type falls back to MINOR or STRAIGHT_TAP. Both are then uppercased,
            // and the type's spaces become underscores so later comparisons see one spelling.
            m_branch_Axis = GetPropertyAsString("BRANCH_AXIS", false);
            if (m_branch_Axis == "")
                m_branch_Axis = "MINOR";
            m_branch_Axis = m_branch_Axis.ToUpper();

            m_branch_Type = GetPropertyAsString("BRANCH_TYPE", false);
            if (m_branch_Type == "")
                m_branch_Type = "STRAIGHT_TAP";
            m_branch_Type = m_branch_Type.ToUpper();
            if (m_branch_Type.Contains(" "))
                m_branch_Type = m_branch_Type.Replace(" ", "_");

            // A boot tap is not accepted on the major axis. It is turned into a straight tap, and
            // the stored type is rewritten to match.
            if (m_branch_Axis.Equals("MAJOR") && m_branch_Type.Equals("BOOT_TAP"))
            {
                m_branch_Type = "STRAIGHT_TAP";
                _bmECObject.SetStringValue("BRANCH_TYPE", "Straight Tap");
            }
            // Any taper left over from an expanded base is cleared for other types, so they sweep
            // as plain cylinders.
            if (!m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                if (Math.Abs(m_taper_Length) > 0.0d)
                {
                    m_taper_Length = 0.0d;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }
            }
            // Only straight taps keep a user angle, clamped between Branch.LowestAngle and 90.
            // Every other type has 90 written back, which overwrites an angle stored for an
            // earlier straight tap.
            if (m_branch_Type.Equals("STRAIGHT_TAP"))
            {
                m_angle = _bmECObject.GetDoubleValue("ANGLE");
                if (m_angle > 90.0)
                {
                    m_angle = 90.0d;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }
                if (m_angle < lowestAngle)
                {
                    m_angle = lowestAngle;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }
            }
            else
            {
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }

            // Each oval dimension is raised to Branch.LowestDimension when it is smaller, and the
            // raised value is stored.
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

            // Equal width and height, within 0.001, would make the oval round, so the height is
            // moved by minDifference. For example, 12 by 12 becomes 12 by 11.9 when minDifference
            // is 0.1.
            if (Math.Abs(m_main_Height - m_main_Width) < 0.001)
            {
                if (m_main_Height > m_main_Width)
                    m_main_Height = m_main_Width + minDifference;
                else
                    m_main_Height = m_main_Width - minDifference;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }
            // The run section gets the same treatment, but the direction of the nudge is taken
            // from the main section's proportions.
            if (Math.Abs(m_run_Height - m_run_Width) < 0.001)
            {
                if (m_main_Height > m_main_Width)
                    m_run_Height = m_run_Width + minDifference;
                else
                    m_run_Height = m_run_Width - minDifference;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }
            // If main and run are oriented differently, with one wider and the other taller, the
            // run height is set just below or just above the run width so the run shares the
            // main's orientation.
            if (m_main_Width > m_main_Height && m_run_Width < m_run_Height)
            {
                m_run_Height = m_run_Width - minDifference;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }
            if (m_main_Width < m_main_Height && m_run_Width > m_run_Height)
            {
                m_run_Height = m_run_Width + minDifference;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // The flat is measured only along the dimension that lies across the branch's side, so
            // it is nonzero only when that dimension is the longer one.
            if (m_branch_Axis.Equals("MINOR"))
            {
                if (m_main_Width > m_main_Height)
                    m_half_Flat = (m_main_Width - m_main_Height) * 0.5;
            }
            else
            {
                if (m_main_Width < m_main_Height)
                    m_half_Flat = (m_main_Height - m_main_Width) * 0.5;
            }

            // The manufacturer property is read only when imperialFlag is set. Otherwise it stays
            // empty and the generic rules below apply.
            String manufacturer = "";
            if(imperialFlag)
                manufacturer = GetPropertyAsString("MANUFACTURER", false);
            if (manufacturer == "Lindab")
            {
                // For the named manufacturer, the reducer is half the larger absolute change plus
                // a plain 6. Which change counts is chosen by comparing the signed differences.
                // GetLindabValues later recomputes it for matching specs with different sizes.
                if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                {
                    if ((m_main_Width - m_run_Width) > (m_main_Height - m_run_Height))
                        m_run_Reducing_Length = Math.Abs(m_main_Width - m_run_Width) * 0.5 + 6;
                    else
                        m_run_Reducing_Length = Math.Abs(m_main_Height - m_run_Height) * 0.5 + 6;
                }
            }
            else
            {
                // Otherwise the reducer is the larger of the absolute width and height changes.
                // For a 20 by 12 main with a 16 by 10 run, that is 4.
                m_run_Reducing_Length = Math.Abs(m_main_Width - m_run_Width);
                if(Math.Abs(m_main_Height - m_run_Height) > m_run_Reducing_Length)
                    m_run_Reducing_Length = Math.Abs(m_main_Height - m_run_Height);
            }

            // A reducer above delta but shorter than the converted 4 is lengthened to the
            // converted 4. Values at or below delta are kept, so matching ends leave it at zero.
            if (m_run_Reducing_Length > delta && (m_run_Reducing_Length < HvacUtil.ConvertValue(4)))
                m_run_Reducing_Length = HvacUtil.ConvertValue(4);

            if (m_taper_Length < 0d)
            {
                m_taper_Length = 0.0d;
                _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
            }

            // A branch diameter below Branch.LowestDimension is raised to it before the cap
            // against the main section is applied.
            if (m_branch_Diameter < lowestDimension)
            {
                m_branch_Diameter = lowestDimension;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // The validator computes limits from the main dimension that lies across the branch
            // axis (PipeDia), the branch size and angle, and, further down, the taper, boot and
            // tee lengths. Each of these is assigned before the limit that follows it is
            // requested.
            HvacRoundTeeValidation validate = new HvacRoundTeeValidation();

            // The branch diameter is capped at the main dimension it must fit within: the main
            // height for MINOR and the main width otherwise. PipeDia takes the other dimension.
            if (m_branch_Axis.Equals("MINOR"))
            {
                validate.PipeDia = m_main_Width;
                if (m_branch_Diameter > m_main_Height)
                {
                    m_branch_Diameter = m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
                }
            }
            else
            {
                validate.PipeDia = m_main_Height;
                if (m_branch_Diameter > m_main_Width)
                {
                    m_branch_Diameter = m_main_Width;
                    _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
                }
            }
            validate.BranchDia = m_branch_Diameter;
            validate.BranchAngle = m_angle;
            // The branch must reach past the validator's lower limit plus Branch.LowestLength.
            // Adding 0.004 before rounding to two places mostly rounds upward; for example, a
            // limit of 5.123 becomes 5.127 and is stored as 5.13.
            double checkValue = validate.CalculateBranchLengthLowLimit(0.0d) + Branch.LowestLength;
            if (m_branch_Length < checkValue)
            {
                m_branch_Length = Math.Round(checkValue + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
            }
            validate.BranchLength = m_branch_Length;

            // The generic limits below apply only when no manufacturer was found. For the
            // manufacturer, the lengths stay as read unless GetLindabValues replaces them.
            if (manufacturer != "Lindab")
            {
                if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
                {
                    // With a flat present, the taper is scaled down to the part of the branch
                    // beyond the flat. For example, a taper of 2 on a branch of 10 with a half
                    // flat of 4 gives 0.2 * 6 = 1.2.
                    double taperRatio = m_taper_Length / m_branch_Length;
                    if ((m_half_Flat > 0.0d) && (m_taper_Length > 0.0d))
                        m_taper_Length = taperRatio * (m_branch_Length - m_half_Flat);
                    double pipeDia;
                    if (m_branch_Axis.Equals("MINOR"))
                        pipeDia = m_main_Height;
                    else
                        pipeDia = m_main_Width;
                    bool adjust = false;
                    // When the widened base would exceed the pipe dimension, the taper is cut so
                    // the base fits exactly; a pipe of 12 and a branch of 10 give a taper of 1.
                    // With a flat present, the stored TAPER_LENGTH is scaled back up by L / (L -
                    // m_half_Flat), for example 1 * 10 / 6, about 1.67, while the field keeps 1.
                    if ((m_branch_Diameter + m_taper_Length * 2) > pipeDia)
                    {
                        if (m_branch_Diameter > pipeDia)
                        {
                            m_branch_Diameter = pipeDia;
                            m_taper_Length = 0.0d;
                            _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                            _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
                            validate.BranchDia = m_branch_Diameter;
                        }
                        else
                        {
                            m_taper_Length = (pipeDia - m_branch_Diameter) * 0.5;
                            if (m_half_Flat > 0.0d)
                            {
                                double ratio = m_branch_Length / (m_branch_Length - m_half_Flat);
                                double temp = m_taper_Length * ratio;
                                _bmECObject.SetDoubleValue("TAPER_LENGTH", temp);
                                validate.TaperLength = temp;
                                adjust = true;
                            }
                            else
                                _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                        }
                    }
                    // The validator gets the field's taper unless the scaled-up stored value was
                    // already passed above.
                    if (!adjust)
                        validate.TaperLength = m_taper_Length;
                }
                else if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    // The boot length given to the validator is the branch length beyond the
                    // main's half dimension. The boot offset is half the branch length beyond the
                    // flat.
                    validate.BootLength = m_branch_Length - (validate.PipeDia / 2);
                    m_boot_Tap_Offset = (m_branch_Length - m_half_Flat) * 0.5;
                }

                // The tee must cover the validator's minimum for this reducer plus the minimum
                // clearances at both ends.
                checkValue = validate.CalculateLengthLowLimit(m_run_Reducing_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
                if (m_tee_Length < checkValue)
                {
                    m_tee_Length = Math.Round(checkValue + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                }
                // The validator sees only the part of the tee before the reducer.
                validate.TeeLength = m_tee_Length - m_run_Reducing_Length;

                // The branch offset is held between the lower limit plus Branch.LowestMainDistance
                // and the upper limit minus Branch.LowestRunDistance. If that window is empty, the
                // tee is lengthened by the gap and the upper limit is raised to meet the lower
                // one, before the offset is clamped from above.
                double offsetCheck = validate.CalculateBranchOffsetLowLimit(0.0d) + Branch.LowestMainDistance;
                if (m_branch_Offset < offsetCheck)
                {
                    m_branch_Offset = Math.Round(offsetCheck + 0.004, 2);
                    _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                }
                double upperValue = validate.CalculateBranchOffsetUpperLimit(0.0d) - Branch.LowestRunDistance;
                if (offsetCheck > upperValue)
                {
                    m_tee_Length = m_tee_Length + (offsetCheck - upperValue);
                    m_tee_Length = Math.Round(m_tee_Length + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                    upperValue = upperValue + (offsetCheck - upperValue);
                    validate.TeeLength = validate.TeeLength + (offsetCheck - upperValue);
                }
                if (m_branch_Offset > upperValue)
                {
                    m_branch_Offset = Math.Round(upperValue + 0.004, 2);
                    _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                }
                // The length limit is checked once more, because the window adjustment above may
                // have changed the tee length.
                checkValue = validate.CalculateLengthLowLimit(m_run_Reducing_Length) + Branch.LowestMainDistance + Branch.LowestRunDistance;
                if (m_tee_Length < checkValue)
                {
                    m_tee_Length = Math.Round(checkValue + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                }
            }

            // Manufacturer geometry runs last, so for matching specs its values overwrite the
            // generic ones just written.
            if(imperialFlag)
                GetLindabValues();
        }
    }
}
