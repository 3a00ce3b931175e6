/*
 * Models an oval-duct crossing fitting as an HVAC component with one main port, one run port and
 * two branch ports. Setup first reads and validates the fitting's properties through
 * setFittingDefaults, then places the four ports and the placement points from the corrected
 * fields. Create3DElements calls Setup and uses those same fields to build the duct body, two
 * branch surfaces, optional insulation, end preparations and a centre line. The validation
 * routines clamp sizes, angles, lengths and offsets and write each correction back to the
 * component's property object, so the fields and the stored properties stay in step. When
 * imperialFlag is set, a final manufacturer-specific pass can override lengths, offsets, end
 * preparations, device code and description.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;
    using Bentley.MicroStation;

    /// <summary>
    /// Oval crossing component
    /// </summary>
    public class OvalCross : HvacComponent
    {
        bool m_initialized;
        /// <summary>
        /// The constructor creates these ports, and Setup rebinds them from _ports by index. The
        /// order the constructor adds them in (main, run, branch 1, branch 2) is the order the rest
        /// of the class relies on.
        /// </summary>
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort;
        protected OvalGasPort branchPort1;
        protected OvalGasPort branchPort2;
        /// <summary>
        /// Branch angles are held in degrees. Setup and the centre line convert them with PI/180,
        /// and the 3D builders use Angle.DegreesToRadians.
        /// </summary>
        double m_branch1_Angle;
        double m_branch1_Height;
        double m_branch1_Width;
        double m_branch1_Length;
        /// <summary>
        /// A branch offset is the distance along the main X axis from the main port at the origin
        /// to the point where that branch meets the main. Setup also adds a non-port placement
        /// point at that spot.
        /// </summary>
        double m_branch1_Offset;
        double m_branch2_Angle;
        double m_branch2_Height;
        double m_branch2_Width;
        double m_branch2_Length;
        double m_branch2_Offset;
        /// <summary>
        /// Set by setFittingDefaults when the branch type is BOOT_TAP. It decides whether the
        /// validator receives a boot length or a taper length, and it keeps its value for the rest
        /// of that call even if the type is later switched to STRAIGHT_TAP.
        /// </summary>
        bool m_branch_Type_Boot;
        /// <summary>
        /// Overall length along X from the main port to the run port; Setup places the run port at
        /// (m_length, 0, 0).
        /// </summary>
        double m_length;
        double m_main_Height;
        double m_main_Width;
        double m_run_Height;
        /// <summary>
        /// Length at the run end over which the section changes from the main size to the run size.
        /// setFittingDefaults resets it to 0 on every call and then recomputes it. The 3D builders
        /// model it as a separate transition only when it exceeds .001.
        /// </summary>
        double m_run_Reducing_Length;
        double m_run_Width;
        /// <summary>
        /// A taper widens the base of an expanded-base branch by twice its length.
        /// setFittingDefaults forces both tapers to 0 for every other branch type.
        /// </summary>
        double m_taper1_Length;
        double m_taper2_Length;
        /// <summary>
        /// setFittingDefaults upper-cases this value and substitutes MINOR when it is empty. Any
        /// value other than MINOR takes the major-axis path in Setup and in the 3D builders.
        /// </summary>
        string m_branch_Axis;
        /// <summary>
        /// Upper-cased, with spaces turned into underscores; STRAIGHT_TAP is substituted when the
        /// value is empty.
        /// </summary>
        string m_branch_Type;

        /// <summary>
        /// Creates the four oval gas ports with IDs 1 to 4 and adds them to _ports in that order.
        /// Their dimensions and positions stay unset until Setup runs.
        /// </summary>
        public OvalCross()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;

            this.mainPort = new OvalGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort = new OvalGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this.branchPort1 = new OvalGasPort();
            this.branchPort1.ID = 3;
            this.branchPort1.Name = "BRANCH1_PORT";

            this.branchPort2 = new OvalGasPort();
            this.branchPort2.ID = 4;
            this.branchPort2.Name = "BRANCH2_PORT";

            _ports.Add(this.mainPort);
            _ports.Add(this.runPort);
            _ports.Add(this.branchPort1);
            _ports.Add(this.branchPort2);

        }

        /// <summary>
        /// Setup the variables needed for the geometry
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            base.Setup();

            // The port fields are rebound from _ports after the base Setup. A port that is not an
            // OvalGasPort becomes null here and is then skipped by every null check below.
            this.mainPort = _ports[0] as OvalGasPort;
            // The run and branch ports are rebound only when exactly four ports are present;
            // otherwise those fields keep their earlier objects.
            if (_ports.Count == 4)
            {
                this.runPort = _ports[1] as OvalGasPort;
                this.branchPort1 = _ports[2] as OvalGasPort;
                this.branchPort2 = _ports[3] as OvalGasPort;
            }
            
            // Reads every dimension from the property object and validates it. All positions below
            // depend on the corrected values, so this call must come before them.
            this.setFittingDefaults();

            if (this.mainPort != null)
            {
                // The main port sits at the origin facing -X and the run port at (m_length, 0, 0)
                // facing +X, so the main axis runs along X. Both ports take Z as their
                // orientation.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort.Height = m_main_Height;
                this.mainPort.Width = m_main_Width;
            }

            if (this.runPort != null)
            {
                this.runPort.Location = DPoint3d.FromXYZ(m_length, 0, 0);
                this.runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                this.runPort.Height = m_run_Height;
                this.runPort.Width = m_run_Width;
            }

            // Branch 1's X is the offset plus the along-axis share of the branch length. The
            // perpendicular share goes into -Y for a minor-axis branch or -Z otherwise. For
            // example, angle 45, offset 10 and length 8 give X = 10 + 8 × 0.7071 ≈ 15.66 and Y ≈
            // -5.66, while angle 90 gives (10, -8, 0).
            double angle = m_branch1_Angle * Math.PI / 180;
            double cosine = Math.Cos(angle);
            double sine = Math.Sin(angle);
            BMCursor cursor = new BMCursor();
            DPoint3d point = DPoint3d.FromXYZ(0, 0, 0);
            point.X += m_branch1_Offset + (m_branch1_Length * cosine);

            // Minor-axis branches rotate the cursor about V, and the others rotate it about U. The
            // signs here are the opposite of branch 2's, so the two branches leave on opposite
            // sides of the main.
            if (m_branch_Axis.Equals("MINOR"))
            {
                point.Y -= (m_branch1_Length * sine);
                cursor.Rotate(BMdCursorDirection.V, -angle);
            }
            else
            {
                point.Z -= (m_branch1_Length * sine);
                cursor.Rotate(BMdCursorDirection.U, angle);
            }

            // Columns 0 and 2 of the rotated cursor matrix are taken and normalized. The port's
            // Orientation receives column 2 and its Direction receives column 0.
            DVector3d orientation = cursor.Orientation.GetColumn(0);
            DVector3d direction = cursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            orientation.NormalizeInPlace();

            if (this.branchPort1 != null)
            {
                this.branchPort1.Location = point;
                this.branchPort1.Orientation = direction;
                this.branchPort1.Direction = orientation;
                this.branchPort1.Height = m_branch1_Height;
                this.branchPort1.Width = m_branch1_Width;
            }
            
            // A fresh cursor is created so that branch 1's rotation does not carry over into
            // branch 2.
            cursor = new BMCursor();
            angle = m_branch2_Angle * Math.PI / 180;
            cosine = Math.Cos(angle);
            sine = Math.Sin(angle);
            // Branch 2 mirrors branch 1 by putting the perpendicular share into +Y or +Z. With
            // angle 90, offset 10 and length 8 its point is (10, 8, 0).
            point = DPoint3d.FromXYZ(0, 0, 0);
            point.X += m_branch2_Offset + (m_branch2_Length * cosine);

            if (m_branch_Axis.Equals("MINOR"))
            {
                point.Y += (m_branch2_Length * sine);
                cursor.Rotate(BMdCursorDirection.V, angle);
            }
            else
            {
                point.Z += (m_branch2_Length * sine);
                cursor.Rotate(BMdCursorDirection.U, -angle);
            }

            orientation = cursor.Orientation.GetColumn(0);
            direction = cursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            orientation.NormalizeInPlace();

            if (this.branchPort2 != null)
            {
                this.branchPort2.Location = point;
                this.branchPort2.Orientation = direction;
                this.branchPort2.Direction = orientation;
                this.branchPort2.Height = m_branch2_Height;
                this.branchPort2.Width = m_branch2_Width;
            }

            // Placement points are rebuilt from scratch on each call, so repeated Setup calls do
            // not pile them up. The non-null ports are added first, in port order.
            _placementPoints.Clear();

            if (this.mainPort != null)
            {
                PlacementPoint portPoint = new PlacementPoint(this.mainPort);
                portPoint.IsPort = true;
                _placementPoints.Add(portPoint);
            }

            if (this.runPort != null)
            {
                PlacementPoint portPoint = new PlacementPoint(this.runPort);
                portPoint.IsPort = true;
                _placementPoints.Add(portPoint);
            }

            if (this.branchPort1 != null)
            {
                PlacementPoint portPoint = new PlacementPoint(this.branchPort1);
                portPoint.IsPort = true;
                _placementPoints.Add(portPoint);
            }

            if (this.branchPort2 != null)
            {
                PlacementPoint portPoint = new PlacementPoint(this.branchPort2);
                portPoint.IsPort = true;
                _placementPoints.Add(portPoint);
            }

            // Two extra non-port placement points sit on the main axis at each branch offset,
            // where the branch centre lines meet the main.
            point = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
            PlacementPoint offsetPoint = new PlacementPoint(point);
            offsetPoint.IsPort = false;
            _placementPoints.Add(offsetPoint);

            point = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
            offsetPoint = new PlacementPoint(point);
            offsetPoint.IsPort = false;
            _placementPoints.Add(offsetPoint);
        }

        private void CalculateLateralBranch()
        {
            
        }

        private void CalculateStraightBranch()
        {

        }
        
        /// <summary>
        /// check for lindab construction configuration and make appropriate change
        /// </summary>
        private void checkContructionConfiguration()
        {
            // Works on the application's current specification name, which the manufacturer pass
            // sets from the SPECIFICATION property just before it calls this method. All name
            // tests are case-insensitive because the name is lowered first.
            BMECApi app = BMECApi.Instance;
            string specname = app.CurrentSpecName;

            //cross when manufactured with DOUBLEWALL specification will accept DOUBLEWALL_ONE/SIDE, if user has chosen either a STANDARD becomes DOUBLEWALL_ONE/SIDE respectively
            if (specname.ToLower().Contains("lindab"))
            {
                //doublewall spec in use
                if (specname.ToLower().Contains("doublewall"))
                {
                    // For a double-wall spec, a COMPONENT_TYPE without "double" in it is replaced
                    // with DOUBLEWALL_ONE. A type that already contains "double" is left as is.
                    string shape = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!shape.ToLower().Contains("double"))
                    {
                        //standard in use switch to double
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (specname.ToLower().Contains("singlewall"))
                {
                    //singlewall available
                    string shape = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    // For a single-wall spec, a COMPONENT_TYPE lacking "single" becomes
                    // SINGLEWALL. A matching spec that names neither wall type leaves
                    // COMPONENT_TYPE untouched.
                    if (!shape.ToLower().Contains("single"))
                    {
                        //double wall in use switch to standard
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        private void SetEndprepValues ()
        {
            // Gives all four ports a male end preparation of length 2. Each port field is
            // dereferenced directly, so all four must be non-null when this runs.
            this.mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2;

            this.runPort.EndPreparation = "HVAC_MALE_END";
            this.runPort.EndPreparationLength = 2;

            this.branchPort1.EndPreparation = "HVAC_MALE_END";
            this.branchPort1.EndPreparationLength = 2;

            this.branchPort2.EndPreparation = "HVAC_MALE_END";
            this.branchPort2.EndPreparationLength = 2;
        }

        /// <summary>
        /// Gets the values used for europe setups
        /// </summary>
        private void GetLindabValues()
        {
            // Runs as the last step of setFittingDefaults, after the generic limits are applied.
            // For matching specs it overwrites lengths, offsets and branch lengths with the
            // manufacturer's own formulas and fills in the descriptive properties. Setup then
            // places the ports from these final values.
            BMECApi app = BMECApi.Instance;

            // get current specification
            string spec = "";
            // A null SPECIFICATION ends the method at once. An empty one falls back to the
            // application's current spec, while a non-empty one becomes the current spec, which
            // checkContructionConfiguration then reads.
            spec = this.GetPropertyAsString("SPECIFICATION", false);
            if (spec == null)
                return;

            if (spec != "")
            {
                app.CurrentSpecName = spec;
            }
            else
            {
                spec = app.CurrentSpecName;
            }

            //check for different construction configurations to validate COMPONENT_TYPE
            this.checkContructionConfiguration();

            // Only specs carrying the manufacturer's single-wall or double-wall token get further
            // processing. Any other spec drops to the final else, where DEVICE_TYPE_CODE is set to
            // an empty string.
            if (spec.ToLower().Contains("lindab-singlewall") || spec.ToLower().Contains("lindab-doublewall"))
            {
                
                // do endprep setting
                SetEndprepValues();

                // if not SAFE spec
                if (!spec.ToLower().Contains("safe"))
                {
                    // Update Lengths only if the Main/Run port diameter changes
                    if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                    {
                        // The reducing length is recomputed from whichever of width or height
                        // shrinks more, using the converted allowance. For example, main 20×10 and
                        // run 16×10 give a width drop of 4 against 0, so the length becomes 4 ×
                        // 0.5 + ConvertValue(6). When only the height drops, the second formula is
                        // used instead.
                        if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                        {
                            this.m_run_Reducing_Length = ((m_main_Width - m_run_Width) * 0.5) + HvacUtil.ConvertValue(6);
                        }
                        else if (m_main_Height - m_run_Height != 0)
                        {
                            this.m_run_Reducing_Length = ((m_main_Height - m_run_Height) * 0.5) + HvacUtil.ConvertValue(6);
                        }
                    }

                    // Writes the spec back, reads the wall thickness and sets the manufacturer.
                    // Every formula below adds 2 × thickness to the bare widths and heights, and a
                    // non-zero thickness selects the double-wall device codes and descriptions.
                    _bmECObject.SetStringValue("SPECIFICATION", spec);
                    double thickness = this.GetWallThickness();

                    _bmECObject.SetStringValue("MANUFACTURER", "Lindab");

                    // Three minor-axis branch types are handled here. A minor-axis branch of any
                    // other type gets none of the lengths, offsets or codes below, although the
                    // spec and manufacturer have already been written.
                    if (this.m_branch_Axis.Equals("MINOR"))
                    {
                        if (this.m_branch_Type.Equals("STRAIGHT_TAP"))
                        {
                            // branch1 is always the same size or larger than branch2
                            if (this.m_branch2_Width > this.m_branch1_Width)
                                {
                                    // Branch 2 is narrowed to branch 1's width and the property is
                                    // updated, so the shared body length, which is based on branch
                                    // 1 alone, fits both taps.
                                    this.m_branch2_Width = this.m_branch1_Width;
                                    _bmECObject.SetDoubleValue("BRANCH2_WIDTH", this.m_branch2_Width);
                                }

                            double angle = Angle.DegreesToRadians (m_branch1_Angle);
                            double sinAngle = Math.Sin (m_branch1_Angle * Math.PI / 180);

                            // The body length starts as branch 1's outer width plus
                            // ConvertValue(4). For a lateral tap it is then stretched by
                            // 1/sin(angle), because an inclined tap cuts a longer opening along
                            // the main. At 45° with width 10 and no wall thickness, that is 10 /
                            // 0.7071 ≈ 14.14 plus the allowance.
                            this.m_length = m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue(4);
                            _bmECObject.SetDoubleValue("LENGTH", this.m_length);

                            if (this.m_branch1_Angle != 90)
                            {
                                this.m_length = (this.m_branch1_Width + (2 * thickness)) * ( 1/sinAngle ) + HvacUtil.ConvertValue(4);
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                double l1 = HvacUtil.ConvertValue(2.5);
                                // For a lateral tap the branch length simplifies to l1 + (half the
                                // outer branch width)/tan(angle) + (half the outer main
                                // width)/sin(angle). With width 10, main 20, thickness 0 and 45°,
                                // this is l1 + 5 + 14.14. Branch 2 gets the same length.
                                this.m_branch1_Length = (((l1 * Math.Tan(angle)) + ((m_branch1_Width + (2 * thickness)) * 0.5)) / Math.Tan(angle)) + ((m_main_Width + (2 * thickness)) * 0.5) / Math.Sin(angle);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
                                this.m_branch2_Length = this.m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);
                            }
                            else
                            {
                                // At 90° the branch length is half the outer main width plus
                                // ConvertValue(2), and both branches are centred at half the body
                                // length.
                                this.m_branch1_Length = ((m_main_Width + (2 * thickness)) * 0.5) + HvacUtil.ConvertValue(2);
                                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
                                this.m_branch2_Length = this.m_branch1_Length;
                                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);
                                this.m_branch1_Offset = this.m_length / 2;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                            }

                            // When the run is smaller than the main, the reducing length is added
                            // to the body, but the offsets are computed from the length without
                            // it. This keeps the taps placed on the straight part rather than on
                            // the transition.
                            if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                            {

                                if (this.m_branch1_Angle == 90)
                                {
                                    // At 90° the offset is half of (branch width + 2t +
                                    // ConvertValue(4)), which is exactly half the body before the
                                    // reducing length was added.
                                    this.m_length = this.m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue(4) + this.m_run_Reducing_Length;
                                    _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                    this.m_branch1_Offset = (this.m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue(4)) / 2;
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                    this.m_branch2_Offset = this.m_branch1_Offset;
                                    _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                                }
                                else
                                {
                                    // For a lateral tap the offset is L/2 − (half the outer main
                                    // width)/tan(angle), where L is the length before reduction.
                                    // For instance, L = 20, main 20, thickness 0 and 45° give 10 −
                                    // 10 = 0. The reducing length is added to L only after the
                                    // offset is stored.
                                    this.m_length = (this.m_branch1_Width + (2 * thickness)) * (1 / sinAngle) + HvacUtil.ConvertValue (4);
                                    this.m_branch1_Offset = m_length - (((double)(this.m_main_Width + (2 * thickness)) / 2 / Math.Tan(angle)) + (this.m_length / 2));
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                    this.m_branch2_Offset = this.m_branch1_Offset;
                                    _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                                    this.m_length = this.m_length + this.m_run_Reducing_Length;
                                    _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                }

                                // The device code joins a prefix, the angle (lateral taps only)
                                // and the main, run and both branch sizes, separated by hyphens.
                                // The double-wall variants, chosen by a non-zero thickness, also
                                // append the thickness after the branch 2 height.
                                if (thickness != 0)
                                {
                                    if (this.m_branch1_Angle != 90)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXVI" + this.m_branch1_Angle + "-" + m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height + thickness);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval reducing crossing tee with lateral oval taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXI-" + this.m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height + thickness);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval reducing crossing tee with oval straight taps on minor axis");
                                    }
                                }
                                else
                                {
                                    if (this.m_branch1_Angle != 90)
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXV" + this.m_branch1_Angle + "-" + m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing crossing tee with lateral oval taps on minor axis");
                                    }
                                    else
                                    {
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORX-" + this.m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing crossing tee with oval straight taps on minor axis");
                                    }
                                }
                            }
                            else
                            {
                                // When main and run are the same size, only a lateral tap needs
                                // its length and offset recomputed here. At 90° the values set a
                                // few lines above stand.
                                if (this.m_branch1_Angle != 90)
                                {
                                    this.m_length = (this.m_branch1_Width + (2 * thickness)) * (1 / Math.Sin(angle)) + HvacUtil.ConvertValue (4);
                                    _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                    this.m_branch1_Offset = m_length - (((double)(this.m_main_Width + (2 * thickness)) / 2 / Math.Tan(angle)) + (m_length / 2));
                                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                    this.m_branch2_Offset = this.m_branch1_Offset;
                                    _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                                }

                                if (thickness != 0)
                                {
                                    if (this.m_branch1_Angle != 90)
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXVI" + this.m_branch1_Angle + "-" + m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height + thickness);
                                    else
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXI-" + this.m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height + thickness);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval crossing tee with oval straight taps on minor axis");
                                }
                                else
                                {
                                    if (this.m_branch1_Angle != 90)
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXV" + this.m_branch1_Angle + "-" + m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height);
                                    else
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOX-" + this.m_main_Width + "-" + this.m_main_Height + "-" + this.m_run_Width + "-" + this.m_run_Height + "-" + this.m_branch1_Width + "-" + this.m_branch1_Height + "-" + this.m_branch2_Width + "-" + this.m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with oval straight taps on minor axis");
                                }
                            }
                            return;
                        }
                        else if (this.m_branch_Type.Equals("EXPANDED_BASE_TAP") || this.m_branch_Type.Equals("EXPANDED BASE TAP"))
                        {
                            // For expanded-base taps, each branch is half the outer main width
                            // plus ConvertValue(6) long, and each taper is half of that. When
                            // drawn, each branch base is therefore one full branch length wider
                            // than the branch.
                            this.m_branch1_Length = ((m_main_Width + (2 * thickness)) / 2) + HvacUtil.ConvertValue (6);
                            _bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
                            this.m_branch2_Length = this.m_branch1_Length;
                            _bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);
                            this.m_taper1_Length = this.m_branch1_Length * 0.5;
                            this.m_taper2_Length = this.m_taper1_Length;
                            _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", this.m_taper1_Length);
                            _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", this.m_taper2_Length);

                            // The body is branch 1's outer width plus ConvertValue(10), plus the
                            // reducing length when the run is smaller. The offsets are half of the
                            // body without that reducing length.
                            if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                            {
                                // size has changed, recalclute sizes

                                this.m_length = m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue (10) + this.m_run_Reducing_Length;
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);

                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXSTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height + thickness);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval crossing reducing tee with oval expanded base concentric taps on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXST-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing reducing tee with oval expanded base concentric taps on minor axis");
                                }

                                this.m_branch1_Offset = (m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue (10)) / 2;
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                            }
                            else
                            {
                                // size has not changed, reset the length
                                this.m_length = m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue (10);
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                // Without a reduction, the offsets are simply half the body
                                // length, which gives the same value as the reducing case's
                                // formula.
                                this.m_branch1_Offset = this.m_length / 2;
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXSTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height + thickness);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double Wall Oval crossing tee with oval expanded base concentric taps on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXST-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with oval expanded base concentric taps on minor axis");
                                }
                            }
                            return;
                        }
                        else if (this.m_branch_Type.Equals("BOOT_TAP"))
                        {
                            // Boot taps use the same branch length and body length rules as
                            // expanded-base taps. In both the reducing and the non-reducing case,
                            // their offsets are half the outer branch width plus ConvertValue(8).
                            this.m_branch1_Length = ((m_main_Width + (2 * thickness)) / 2) + HvacUtil.ConvertValue (6);
                            _bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
                            this.m_branch2_Length = this.m_branch1_Length;
                            _bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);

                            if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                            {
                                this.m_length = m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue (10) + this.m_run_Reducing_Length;
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);

                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXBSI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height + thickness);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing reducing tee with oval boot taps on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXBS-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing reducing tee with oval boot taps on minor axis");
                                }

                                this.m_branch1_Offset = ((m_branch1_Width + (2 * thickness)) / 2) + HvacUtil.ConvertValue (8);
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                            }
                            else
                            {
                                // size has not changed, reset the length
                                this.m_length = m_branch1_Width + (2 * thickness) + HvacUtil.ConvertValue (10);
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                this.m_branch1_Offset = ((m_branch1_Width + (2 * thickness)) / 2) + HvacUtil.ConvertValue (8);
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
                                
                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXBSI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height + thickness);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with oval boot taps on minor axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXBS-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with oval boot taps on minor axis");
                                }
                            }
                            return;
                        }
                    }
                    else if (this.m_branch_Axis.Equals("MAJOR"))
                    {
                        // On the major axis, only a 90° straight tap has manufacturer values.
                        // Heights take the place of widths: the branch length is half the outer
                        // main height plus ConvertValue(2), and the body is branch 1's outer
                        // height plus ConvertValue(4).
                        if (this.m_branch_Type.Equals("STRAIGHT_TAP") && this.m_branch1_Angle == 90)
                        {
                            this.m_branch1_Length = ((m_main_Height + (2 * thickness)) / 2 + HvacUtil.ConvertValue(2));
                            _bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
                            this.m_branch2_Length = this.m_branch1_Length;
                            _bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);

                            if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                            {
                                this.m_length = m_branch1_Height + (2 * thickness) + HvacUtil.ConvertValue(4) + this.m_run_Reducing_Length;
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);

                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXMI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing reducing tee with oval straight tap on major axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORXM-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing reducing tee with oval straight tap on major axis");
                                }

                                this.m_branch1_Offset = (m_branch1_Height + (2 * thickness) + HvacUtil.ConvertValue(4)) / 2;
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);

                            }
                            else
                            {
                                // size has not changed, reset the length
                                this.m_length = m_branch1_Height + (2 * thickness) + HvacUtil.ConvertValue(4);
                                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                                this.m_branch1_Offset = this.m_length / 2;
                                this.m_branch2_Offset = this.m_branch1_Offset;
                                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
                                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);

                                if (thickness != 0)
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXMI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Oval crossing tee with oval straight tap on major axis");
                                }
                                else
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOXM-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch1_Width + "-" + m_branch1_Height + "-" + m_branch2_Width + "-" + m_branch2_Height);

                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval crossing tee with oval straight tap on major axis");
                                }
                            }
                            return;
                        }
                        else
                        {
                            // Any other major-axis combination sets device code, description,
                            // manufacturer and specification to empty strings, replacing the
                            // specification and manufacturer written a few lines earlier.
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                            _bmECObject.SetStringValue("DESCRIPTION", "");
                            _bmECObject.SetStringValue("MANUFACTURER", "");
                            _bmECObject.SetStringValue("SPECIFICATION", "");
                            return;
                        }
                    }
                }
            }
            else
            {
                // if not on LINDAB specification reset the device type for all combinations
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
            }
        }

        
        /// <summary>
        /// Creates the full 3d model for the fitting
        /// </summary>
        /// <returns>An element holder array containing the 3d model</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Surface area is zeroed before the body is rebuilt. CalculateOutsideSurfaceArea
            // receives the gathered element's area after the element is created.
            this.surfaceArea = 0;

            List<ElementHolder> elements = new List<ElementHolder>();

            // Initializes values needed for the 3D cosntruction           
            this.Setup();

            // Setup has just re-read and validated every dimension. tmpPrecission is a small
            // converted amount taken off a branch base depth when that depth equals the main depth
            // within .001.
            double tmpPrecission = HvacUtil.ConvertValue(0.002);
            // offsetDifference stays 0 except for minor-axis boot taps, and branch 2 reuses the
            // value set for branch 1.
            double offsetDifference = 0;

            // set the main and branchs end data
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width;
            mainEnd.Depth = m_main_Height;
            mainEnd.Shape = BMdEndShape.Oval;

            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width;
            runEnd.Depth = m_run_Height;
            runEnd.Shape = BMdEndShape.Oval;

            // create a new gathered element for construction
            BMGatheredElement gatherElement = _app.CreateGatheredElement();
            gatherElement.isHVAC = true;
            gatherElement.Cursor.Initialize();

            gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);

            // When a reduction exists, the cursor moves to X = m_length − R and a main-to-run
            // transition of length R is added. The cursor is then reset so the straight section
            // starts again at the origin. For example, m_length 30 and R 5 put the transition from
            // X = 25 to 30 and the main section from 0 to 25.
            if (this.m_run_Reducing_Length > .001)
            {
                gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_length - m_run_Reducing_Length, 0, 0);
                gatherElement.AddSurface(mainEnd, runEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, this.m_run_Reducing_Length);
                gatherElement.Cursor.Initialize();
                gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
            }

            // The straight main section always spans m_length − R, so with no reduction it covers
            // the whole body.
            gatherElement.AddSurface(mainEnd, mainEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_length - this.m_run_Reducing_Length);
            gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
            // The body set is saved with a point half the main width along the cursor's U
            // direction from the origin.
            gatherElement.SaveBodySet(gatherElement.Cursor.TranslatePointByDirection(gatherElement.Cursor.Location, BMdCursorDirection.U, mainEnd.Width /2), 0);

            // One pair of end descriptors serves both branches: prevEndBranch1 is the base end at
            // the main, and endBranch1 is the outer end with the branch's own size.
            BMechEndData prevEndBranch1 = new BMechEndData ();
            prevEndBranch1.Shape = BMdEndShape.Oval;
            BMechEndData endBranch1 = new BMechEndData();
            endBranch1.Shape = BMdEndShape.Oval;

            DPoint3d point1Branch1 = DPoint3d.FromXYZ(0, 0, 0);
            gatherElement.Cursor.Initialize();
            endBranch1.Width = m_branch1_Width;
            endBranch1.Depth = m_branch1_Height;
            // Minor-axis branches rotate about V by minus the angle and use the branch height as
            // base depth. Major-axis branches rotate about U and use the branch width as base
            // width. These signs match the port directions set in Setup.
            if (this.m_branch_Axis.Equals("MINOR"))
            {
                prevEndBranch1.Depth = m_branch1_Height;

                gatherElement.Cursor.Rotate(BMdCursorDirection.V, Angle.DegreesToRadians (-m_branch1_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    // A minor-axis boot starts from the main's flat side. offsetDifference is half
                    // of (main width − main height), the base widens by the remaining branch
                    // length, and the cursor steps back by half that amount and sideways by
                    // −offsetDifference. With main 20×10, branch length 15 and offset 12,
                    // offsetDifference is 5, the base is 10 wider than the branch, the cursor sits
                    // at (7, −5, 0) and the surface is extruded 10.
                    offsetDifference = (m_main_Width - m_main_Height) / 2;
                    point1Branch1 = DPoint3d.FromXYZ(0, (m_branch1_Length - offsetDifference) * 0.5, 0);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - ((m_branch1_Length - offsetDifference) * 0.5), -offsetDifference, 0);
                    prevEndBranch1.Width = m_branch1_Width + (m_branch1_Length - offsetDifference);
                    // If the branch height matches the main height within .001, the base depth is
                    // reduced by tmpPrecission so the base and the main do not have exactly the
                    // same depth.
                    if (System.Math.Abs(m_branch1_Height - m_main_Height) < .001)
                    {
                        prevEndBranch1.Depth -= tmpPrecission;
                    }
                }
                else
                {
                    // Expanded-base taps widen the base by twice the taper, while other types keep
                    // the base equal to the branch. The cursor sits at the branch offset on the
                    // main axis.
                    if (m_taper1_Length > 0)
                    {
                        prevEndBranch1.Width = m_branch1_Width + (m_taper1_Length * 2);
                        if (System.Math.Abs(m_branch1_Height - m_main_Height) < .001)
                        {
                            prevEndBranch1.Depth -= tmpPrecission;
                        }
                    }
                    else
                    {
                        prevEndBranch1.Width = m_branch1_Width;
                    }

                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
                }
            }
            else
            {
                prevEndBranch1.Width = m_branch1_Width;

                gatherElement.Cursor.Rotate(BMdCursorDirection.U, Angle.DegreesToRadians (m_branch1_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    // A major-axis boot grows the base depth by the full branch length and starts
                    // half a branch length before the offset. Its profile point is moved half a
                    // branch length along Z.
                    point1Branch1 = DPoint3d.FromXYZ(0, 0, m_branch1_Length * 0.5);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_branch1_Length * 0.5, 0, 0);
                    prevEndBranch1.Depth = m_branch1_Height + m_branch1_Length;
                }
                else
                {
                    // Non-boot major-axis taps grow the base depth by twice the taper, which is
                    // zero for every type except expanded-base taps.
                    prevEndBranch1.Depth = m_branch1_Height + (m_taper1_Length * 2);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
                }
            }

            // The extrusion is the branch length less offsetDifference, which balances the
            // sideways start at −offsetDifference for a minor-axis boot.
            gatherElement.AddSurface(prevEndBranch1, endBranch1, point1Branch1, BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_branch1_Length - offsetDifference);
            gatherElement.SaveBodySet(gatherElement.Cursor.Location, 0);

            // Branch 2 repeats the branch 1 steps with mirrored rotation signs and mirrored Y or Z
            // shifts, reusing the same descriptor objects after overwriting their sizes.
            DPoint3d point1Branch2 = DPoint3d.FromXYZ(0, 0, 0);
            gatherElement.Cursor.Initialize();
            endBranch1.Width = m_branch2_Width;
            endBranch1.Depth = m_branch2_Height;

            if (this.m_branch_Axis.Equals("MINOR"))
            {
                prevEndBranch1.Depth = m_branch2_Height;
                gatherElement.Cursor.Rotate(BMdCursorDirection.V, Angle.DegreesToRadians (m_branch2_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    // The branch 2 boot shift uses +offsetDifference and a negative profile point,
                    // the mirror image of branch 1.
                    point1Branch2 = DPoint3d.FromXYZ(0, (-1 * (m_branch2_Length - offsetDifference) * 0.5), 0);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - ((m_branch2_Length - offsetDifference) * 0.5), offsetDifference, 0);
                    prevEndBranch1.Width = m_branch2_Width + (m_branch2_Length - offsetDifference);
                    if (System.Math.Abs(m_branch2_Height - m_main_Height) < .001)
                    {
                        prevEndBranch1.Depth -= tmpPrecission;
                    }
                }
                else
                {
                    if (m_taper2_Length > 0)
                    {
                        prevEndBranch1.Width = m_branch2_Width + (m_taper2_Length * 2);
                        if (System.Math.Abs(m_branch2_Height - m_main_Height) < .001)
                        {
                            prevEndBranch1.Depth -= tmpPrecission;
                        }
                    }
                    else
                    {
                        prevEndBranch1.Width = m_branch2_Width;
                    }

                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
                }
            }
            else
            {
                prevEndBranch1.Width = m_branch2_Width;
                gatherElement.Cursor.Rotate(BMdCursorDirection.U, Angle.DegreesToRadians (-m_branch2_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    point1Branch2 = DPoint3d.FromXYZ(0, 0, - (m_branch2_Length * 0.5));
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_branch2_Length * 0.5, 0, 0);
                    prevEndBranch1.Depth = m_branch2_Height + m_branch2_Length;
                }
                else
                {
                    prevEndBranch1.Depth = m_branch2_Height + (m_taper2_Length * 2);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
                }
            }

            gatherElement.AddSurface(prevEndBranch1, endBranch1, point1Branch2, BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_branch2_Length- offsetDifference);
            gatherElement.SaveBodySet(gatherElement.Cursor.Location, 0);

            // All surfaces gathered above become one element. Its area is passed on and
            // outside-surface symbology is applied before insulation, end preparations and the
            // optional centre line are appended.
            elements.Add(gatherElement.Create());
            this.CalculateOutsideSurfaceArea(gatherElement.SurfaceArea);
            this.SetTypeAndSymbology(ref elements, BMdGraphicsType.OutSideSurface);


            // Insulation is built only for a non-zero thickness, and a null result from
            // CreateInsulation is skipped.
            if (this._insulationThickness != 0)
            {
                // Create insulation 3d model
                List<ElementHolder> insulationElementHolder = this.CreateInsulation();

                if (insulationElementHolder != null)
                {
                    elements.AddRange(insulationElementHolder);
                }
            }
            elements.AddRange(this.CreateHvacEndPreps());
            if (_addcenterline)
            {
                elements.AddRange(CreateCenterLine());
            }
            return elements;
        }
       
        /// <summary>
        /// Creates a 3D model of the insulation
        /// </summary>
        /// <returns>An element holder array of the fitting insulation</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Rebuilds the same surfaces as Create3DElements, with every section grown by twice
            // the insulation thickness. It does not call Setup, so it uses whatever dimensions the
            // last Setup left in the fields.
            List<ElementHolder> elements = new List<ElementHolder>();

            double tmpPrecission = HvacUtil.ConvertValue(0.002);
            double offsetDifference = 0;

            // set the main and branchs end data
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Width + (this._insulationThickness * 2);
            mainEnd.Depth = m_main_Height + (this._insulationThickness * 2);
            mainEnd.Shape = BMdEndShape.Oval;

            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Width + (this._insulationThickness * 2);
            runEnd.Depth = m_run_Height + (this._insulationThickness * 2);
            runEnd.Shape = BMdEndShape.Oval;

            // create a new gathered element for construction
            BMGatheredElement gatherElement = _app.CreateGatheredElement();
            gatherElement.Cursor.Initialize();
            gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);

            // The reducing transition and the main section repeat the body's layout; only the end
            // sizes differ.
            if (this.m_run_Reducing_Length > .001)
            {
                gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_length - this.m_run_Reducing_Length, 0, 0);
                gatherElement.AddSurface(mainEnd, runEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, this.m_run_Reducing_Length);
                gatherElement.Cursor.Initialize();
                gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
            }

            gatherElement.AddSurface(mainEnd, mainEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_length - this.m_run_Reducing_Length);
            gatherElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
            gatherElement.SaveBodySet(gatherElement.Cursor.TranslatePointByDirection(gatherElement.Cursor.Location, BMdCursorDirection.U, mainEnd.Width / 2), 0);

            BMechEndData prevEndBranch1 = new BMechEndData();
            prevEndBranch1.Shape = BMdEndShape.Oval;
            BMechEndData endBranch1 = new BMechEndData();
            endBranch1.Shape = BMdEndShape.Oval;

            DPoint3d point1Branch1 = DPoint3d.FromXYZ(0, 0, 0);
            gatherElement.Cursor.Initialize();
            endBranch1.Width = m_branch1_Width + (this._insulationThickness * 2);
            endBranch1.Depth = m_branch1_Height + (this._insulationThickness * 2);

            if (this.m_branch_Axis.Equals("MINOR"))
            {
                prevEndBranch1.Depth = m_branch1_Height + (this._insulationThickness * 2);

                gatherElement.Cursor.Rotate(BMdCursorDirection.V, Angle.DegreesToRadians (-m_branch1_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    offsetDifference = (m_main_Width - m_main_Height) / 2;
                    point1Branch1 = DPoint3d.FromXYZ(0, (m_branch1_Length - offsetDifference) * 0.5, 0);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - ((m_branch1_Length - offsetDifference) * 0.5), -offsetDifference, 0);
                    prevEndBranch1.Width = m_branch1_Width + (m_branch1_Length - offsetDifference) + (this._insulationThickness * 2);
                    if (System.Math.Abs(m_branch1_Height - m_main_Height) < .001)
                    {
                        prevEndBranch1.Depth -= tmpPrecission;
                    }
                }
                else
                {
                    // Both sides of this test give branch width plus twice the taper plus twice
                    // the insulation; the depth trim applies only when the taper is positive.
                    if (m_taper1_Length > 0)
                    {
                        prevEndBranch1.Width = m_branch1_Width + (m_taper1_Length * 2) + (this._insulationThickness * 2);
                        if (System.Math.Abs(m_branch1_Height - m_main_Height) < .001)
                        {
                            prevEndBranch1.Depth -= tmpPrecission;
                        }
                    }
                    else
                    {
                        prevEndBranch1.Width = m_branch1_Width + (m_taper1_Length * 2) + (this._insulationThickness * 2);
                    }
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
                }
            }
            else
            {
                // On the major axis the insulated base keeps the insulated branch width, and its
                // depth grows as in the bare body plus twice the insulation.
                prevEndBranch1.Width = m_branch1_Width + (this._insulationThickness * 2);
                gatherElement.Cursor.Rotate(BMdCursorDirection.U, Angle.DegreesToRadians (m_branch1_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    point1Branch1 = DPoint3d.FromXYZ(0, 0, m_branch1_Length * 0.5);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_branch1_Length * 0.5, 0, 0);
                    prevEndBranch1.Depth = m_branch1_Height + m_branch1_Length + (this._insulationThickness * 2);
                }
                else
                {
                    prevEndBranch1.Depth = m_branch1_Height + (m_taper1_Length * 2) + (this._insulationThickness * 2);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
                }
            }

            gatherElement.AddSurface(prevEndBranch1, endBranch1, point1Branch1, BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_branch1_Length - offsetDifference);
            gatherElement.SaveBodySet(gatherElement.Cursor.Location, 0);

            DPoint3d point1Branch2 = DPoint3d.FromXYZ(0, 0, 0);
            gatherElement.Cursor.Initialize();
            endBranch1.Width = m_branch2_Width + (this._insulationThickness * 2);
            endBranch1.Depth = m_branch2_Height + (this._insulationThickness * 2);

            if (this.m_branch_Axis.Equals("MINOR"))
            {
                prevEndBranch1.Depth = m_branch2_Height + (this._insulationThickness * 2);
                gatherElement.Cursor.Rotate(BMdCursorDirection.V, Angle.DegreesToRadians (m_branch2_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    point1Branch2 = DPoint3d.FromXYZ(0, (-1 * (m_branch2_Length - offsetDifference) * 0.5), 0);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - ((m_branch2_Length - offsetDifference) * 0.5), offsetDifference, 0);
                    prevEndBranch1.Width = m_branch2_Width + (m_branch2_Length - offsetDifference) + (this._insulationThickness * 2);
                    if (System.Math.Abs(m_branch2_Height - m_main_Height) < .001)
                    {
                        prevEndBranch1.Depth -= tmpPrecission;
                    }
                }
                else
                {
                    if (m_taper2_Length > 0)
                    {
                        prevEndBranch1.Width = m_branch2_Width + (m_taper2_Length * 2) + (this._insulationThickness * 2);
                        if (System.Math.Abs(m_branch2_Height - m_main_Height) < .001)
                        {
                            prevEndBranch1.Depth -= tmpPrecission;
                        }
                    }
                    else
                    {
                        prevEndBranch1.Width = m_branch2_Width + (m_taper2_Length * 2) + (this._insulationThickness * 2);
                    }
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
                }
            }
            else
            {
                prevEndBranch1.Width = m_branch2_Width + (this._insulationThickness * 2);
                gatherElement.Cursor.Rotate(BMdCursorDirection.U, Angle.DegreesToRadians(-m_branch2_Angle));

                if (this.m_branch_Type.Equals("BOOT_TAP"))
                {
                    point1Branch2 = DPoint3d.FromXYZ(0, 0, - (m_branch2_Length * 0.5));
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_branch2_Length * 0.5, 0, 0);
                    prevEndBranch1.Depth = m_branch2_Height + m_branch2_Length + (this._insulationThickness * 2);
                }
                else
                {
                    prevEndBranch1.Depth = m_branch2_Height + (m_taper2_Length * 2) + (this._insulationThickness * 2);
                    gatherElement.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
                }
            }

            gatherElement.AddSurface(prevEndBranch1, endBranch1, point1Branch2, BMdGraphicsType.OutSideSurface, BMdComponentType.Cylinder, m_branch2_Length - offsetDifference);
            gatherElement.SaveBodySet(gatherElement.Cursor.Location, 0);

            elements.Add(gatherElement.Create());

            if (elements != null)
            {
                // The insulation element gets insulation symbology instead of outside-surface
                // symbology.
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);
            }

            // return the insulation model
            return elements;
        }

        /// <summary>
        /// Creates the center line for this component
        /// </summary>
        /// <returns>Returns a list of ElementHolders that contains the 3D centerline model.</returns>
        public List<ElementHolder> CreateCenterLine()
        {
            // Builds three lines from the port positions Setup computed, so Setup must have run
            // and all four ports must be non-null.
            List<ElementHolder> cline = new List<ElementHolder>();

            // MAIN
            cline.Add(_app.CreateLineElement(this.mainPort.Location, this.runPort.Location));
            // Each branch line starts where the branch meets the main axis, at X = offset. For a
            // negative offset with an angle under 89.9, the start moves onto the Z axis: offset ×
            // tan(angle) for branch 1 and −offset × tan(angle) for branch 2. An offset of −2 at
            // 45° gives (0, 0, −2) and (0, 0, 2).
            DPoint3d tmpPoint = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);
            if (m_branch1_Offset < 0 && m_branch1_Angle < 89.9)
            {
                double tan1 = Math.Tan(((double)(m_branch1_Angle * Math.PI / 180.0)));
                tmpPoint = DPoint3d.FromXYZ(0.0, 0.0, m_branch1_Offset * tan1);
            }
            cline.Add(_app.CreateLineElement(tmpPoint, this.branchPort1.Location));

            if (m_branch2_Offset < 0 && m_branch2_Angle < 89.9)
            {
                double tan2 = Math.Tan(((double)(m_branch2_Angle * Math.PI / 180.0)));
                tmpPoint = DPoint3d.FromXYZ(0.0, 0.0, -m_branch2_Offset * tan2);
            }
            else
            {
                tmpPoint = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            }
            cline.Add(_app.CreateLineElement(tmpPoint, this.branchPort2.Location));

            // Set color, weight and style
            if (cline != null)
            {
                // Centre-line symbology is applied to all three lines together.
                this.SetTypeAndSymbology(ref cline, BMdGraphicsType.CenterLine);
            }

            return cline;
        }

        /// <summary>
        /// Clamps the main and run sizes in place and writes each changed value back. The steps run
        /// in order, so a later rule can move a value that an earlier rule set.
        /// </summary>
        public void Check_Main_Run_Diameter_Validation (double diameterLowLimit, double dPrecision)
        {
            // Main and run port diameter validaton and re-calculate
            if (m_main_Width < diameterLowLimit)
            {
                m_main_Width = diameterLowLimit;
                // Each correction is written to _bmECObject immediately, so the stored property
                // matches the field.
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            if (m_main_Height < diameterLowLimit)
            {
                m_main_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            if (m_run_Width < diameterLowLimit)
            {
                m_run_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            if (m_run_Height < diameterLowLimit)
            {
                m_run_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // run port can not be bigger than main port
            if (m_run_Width > m_main_Width)
            {
                // The run may not be larger than the main in either dimension.
                m_run_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            if (m_run_Height > m_main_Height)
            {
                m_run_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // difference between width and height must be greater than precision
            if (System.Math.Abs(m_main_Height - m_main_Width) < dPrecision)
            {
                // An oval must not become round. If width and height are closer than the
                // precision, height becomes width minus the precision, so main 12×12 with
                // precision 0.01 gets height 11.99.
                m_main_Height = m_main_Width - dPrecision;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            if (System.Math.Abs(m_run_Height - m_run_Width) < dPrecision)
            {
                m_run_Height = m_run_Width - dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // judge main and run port shape, elevation can not be flat and side can not be round
            if (m_main_Width > m_main_Height && m_run_Width < m_run_Height)
            {
                // The run must be wide or tall in the same way as the main. A main of 20×10 with a
                // run of 8×12 sets the run height to 7.99 at precision 0.01. A tall main with a
                // wide run sets the run height to width plus the precision.
                m_run_Height = m_run_Width - dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }
            if (m_main_Width < m_main_Height && m_run_Width > m_run_Height)
            {
                m_run_Height = m_run_Width + dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }
        }

        /// <summary>
        /// Raises both branch 1 sizes to the lower limit, then caps the dimension that lies across
        /// the main. For minor-axis branches that is height against main height; otherwise it is
        /// width against main width. Finally, width and height are kept at least the precision
        /// apart.
        /// </summary>
        public void Check_Branch1_Diameter_Validation (double diameterLowLimit, double dPrecision)
        {
            // Branch 1 diameter validaton and re-calculate
            if (m_branch1_Height < diameterLowLimit)
            {
                m_branch1_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
            }
            if (m_branch1_Width < diameterLowLimit)
            {
                m_branch1_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH1_WIDTH", m_branch1_Width);
            }

            if (this.m_branch_Axis.Equals("MINOR"))
            {
                if (m_branch1_Height > this.m_main_Height)
                {
                    m_branch1_Height = this.m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
                }
            }
            else if (this.m_branch1_Width > this.m_main_Width)
            {
                m_branch1_Width = this.m_main_Width;
                _bmECObject.SetDoubleValue("BRANCH1_WIDTH", m_branch1_Width);
            }
            if (System.Math.Abs(m_branch1_Height - m_branch1_Width) < dPrecision)
            {
                m_branch1_Height = m_branch1_Width - dPrecision;
                _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
            }
        }

        /// <summary>
        /// Applies the same rules to branch 2. For some specs the manufacturer pass later narrows
        /// branch 2 further, to branch 1's width.
        /// </summary>
        public void Check_Branch2_Diameter_Validation (double diameterLowLimit, double dPrecision)
        {
            // Branch 2 diameter validaton and re-calculate
            if (this.m_branch2_Height < diameterLowLimit)
            {
                this.m_branch2_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
            }
            if (this.m_branch2_Width < diameterLowLimit)
            {
                this.m_branch2_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH2_WIDTH", m_branch2_Width);
            }

            if (this.m_branch_Axis.Equals("MINOR"))
            {
                if (m_branch2_Height > this.m_main_Height)
                {
                    this.m_branch2_Height = this.m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
                }
            }
            else if (m_branch2_Width > this.m_main_Width)
            {
                this.m_branch2_Width = this.m_main_Width;
                _bmECObject.SetDoubleValue("BRANCH2_WIDTH", m_branch2_Width);
            }
            if (System.Math.Abs(m_branch2_Height - m_branch2_Width) < dPrecision)
            {
                this.m_branch2_Height = m_branch2_Width - dPrecision;
                _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
            }
        }

        /// <summary>
        /// Boot taps are forced to 90° on both branches, and any deviation triggers the reset.
        /// Every other type has each angle clamped into [angleLowLimit, angleUpLimit], and
        /// out-of-range values are written back.
        /// </summary>
        public void Check_Branch_Angle_Validation (double angleLowLimit, double angleUpLimit)
        {
            // Angle validaton and re-calculate
            if (this.m_branch_Type.Equals("BOOT_TAP"))
            {
                if (System.Math.Abs(90 - m_branch1_Angle) > 0)
                {
                    m_branch1_Angle = 90;
                    _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }
                if (System.Math.Abs(90 - m_branch2_Angle) > 0)
                {
                    m_branch2_Angle = 90;
                    _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
            }
            else
            {
                if (m_branch1_Angle < angleLowLimit)
                {
                    m_branch1_Angle = angleLowLimit;
                    _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }
                if (m_branch1_Angle > angleUpLimit)
                {
                    m_branch1_Angle = angleUpLimit;
                    _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }

                if (m_branch2_Angle < angleLowLimit)
                {
                    m_branch2_Angle = angleLowLimit;
                    _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
                if (m_branch2_Angle > angleUpLimit)
                {
                    m_branch2_Angle = angleUpLimit;
                    _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
            }
        }

        public void setFittingDefaults ()
        {
            // The limits come from Branch. dValue1, a converted 0.01, serves as both the precision
            // and the small margin in every check below.
            double diameterLowLimit = Branch.LowestDimension;
            double angleLowLimit = Branch.LowestAngle;
            double angleUpLimit = Branch.MaximumAngle;
            double mainOffsetSurface;
            double subOffsetSurface;
            double dValue1 = HvacUtil.ConvertValue(0.01);

            // Every dimension is re-read from the property object on each call, so in-memory
            // values from an earlier call are discarded.
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_branch1_Angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            m_branch1_Width = _bmECObject.GetDoubleValue("BRANCH1_WIDTH");
            m_branch1_Height = _bmECObject.GetDoubleValue("BRANCH1_HEIGHT");
            m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            m_branch1_Offset = _bmECObject.GetDoubleValue("BRANCH1_OFFSET");
            m_branch2_Angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            m_branch2_Width = _bmECObject.GetDoubleValue("BRANCH2_WIDTH");
            m_branch2_Height = _bmECObject.GetDoubleValue("BRANCH2_HEIGHT");
            m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
            m_branch2_Offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
            m_length = _bmECObject.GetDoubleValue("LENGTH");
            m_branch_Axis = this.GetPropertyAsString ("BRANCH_AXIS", false);
            // Empty axis and type values default to MINOR and STRAIGHT_TAP. After upper-casing,
            // the type's spaces become underscores, so "Expanded Base Tap" matches
            // EXPANDED_BASE_TAP.
            if (m_branch_Axis == "")
                m_branch_Axis = "MINOR";
            m_branch_Axis = m_branch_Axis.ToUpper();
            m_branch_Type = this.GetPropertyAsString ("BRANCH_TYPE", false);
            if (m_branch_Type == "")
                m_branch_Type = "STRAIGHT_TAP";
            m_branch_Type = m_branch_Type.ToUpper ();

            if (m_branch_Type.Contains(" "))
            {
                m_branch_Type = m_branch_Type.Replace(" ", "_"); // for multi TYPE
            }
            // The reducing length and the boot flag are reset here because both are recalculated
            // below.
            m_run_Reducing_Length = 0;
            m_branch_Type_Boot = false;

            // get parameters needed to calculate things like run port position, branch port position
            m_taper1_Length = _bmECObject.GetDoubleValue("BRANCH1_TAPER_LENGTH");
            m_taper2_Length = _bmECObject.GetDoubleValue("BRANCH2_TAPER_LENGTH");

            // Main and run port diameter validaton and re-calculate
            this.Check_Main_Run_Diameter_Validation (diameterLowLimit, dValue1);

            // begin setting Europe configurable values
            // using IMPERIAL flag to determine metric/imperial
            string tmp = "";
            // The manufacturer property is consulted only when imperialFlag is set; otherwise the
            // generic reducing rule applies.
            if (imperialFlag)
            {
                tmp = this.GetPropertyAsString("MANUFACTURER", false);
            }
            if (tmp == "Lindab")
            {
                if (this.m_main_Width != this.m_run_Width || this.m_main_Height != this.m_run_Height)
                {
                    // Manufacturer rule: half of the larger drop plus 6. A main of 20×10 with a
                    // run of 16×10 gives 4 × 0.5 + 6 = 8.
                    if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                    {
                        this.m_run_Reducing_Length = ((m_main_Width - m_run_Width) * 0.5) + 6;
                    }
                    else if (m_main_Height - m_run_Height != 0)
                    {
                        this.m_run_Reducing_Length = ((m_main_Height - m_run_Height) * 0.5) + 6;
                    }
                }
            }
            else
            {
                // Generic rule: start from half the width drop, then switch to half the height
                // drop when the full height drop exceeds that value. Main 20×12 with run 16×9
                // gives 2 from the width; the height drop of 3 exceeds 2, so the result is 1.5.
                m_run_Reducing_Length = (m_main_Width - m_run_Width) * 0.5;

                if (m_main_Height > m_run_Height)
                {
                    if (m_main_Height - m_run_Height > m_run_Reducing_Length)
                    {
                        m_run_Reducing_Length = (m_main_Height - m_run_Height) * 0.5;
                    }
                }
            }

            // A reduction larger than dValue1 but shorter than ConvertValue(4) is raised to
            // ConvertValue(4). A zero reduction is left alone.
            if (m_run_Reducing_Length > dValue1 && m_run_Reducing_Length < HvacUtil.ConvertValue (4))
            {
                m_run_Reducing_Length = HvacUtil.ConvertValue (4);
            }

            // Angle validaton and re-calculate
            this.Check_Branch_Angle_Validation (angleLowLimit, angleUpLimit);

            // Branch 1 diameter validaton and re-calculate
            this.Check_Branch1_Diameter_Validation (diameterLowLimit, dValue1);

            // mainOffsetSurface and subOffsetSurface are the main and branch dimensions in the
            // plane the branch leaves from: widths for a minor-axis branch, heights otherwise.
            if (m_branch_Axis.Equals("MINOR"))
            {
                mainOffsetSurface = m_main_Width;
                subOffsetSurface = m_branch1_Width;
            }
            else
            {
                mainOffsetSurface = m_main_Height;
                subOffsetSurface = m_branch1_Height;
            }

            // Only expanded-base taps keep their taper lengths; for any other type, a stored taper
            // is zeroed and written back.
            if (!m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                if (System.Math.Abs(m_taper1_Length) > 0)
                {
                    m_taper1_Length = 0;
                    _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", m_taper1_Length);
                }
                if (System.Math.Abs(m_taper2_Length) > 0)
                {
                    m_taper2_Length = 0;
                    _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", m_taper2_Length);
                }
            }

            if (m_branch_Type.Equals("BOOT_TAP"))
            {
                m_branch_Type_Boot = true;

                // For a minor-axis boot, the body must be longer than branch width + branch length
                // − half the main width. If it is not, the body is set to that value plus dValue1
                // and the rounded result is stored. Branch width 10, length 15 and main 20 need a
                // body longer than 15.
                if (m_branch_Axis.Equals("MINOR"))
                {
                    if (m_branch1_Width + m_branch1_Length - mainOffsetSurface * 0.5 > m_length)
                    {
                        m_length = m_branch1_Width + m_branch1_Length - mainOffsetSurface * 0.5 + dValue1;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_length, 2));
                    }
                }
                else
                {
                    // The major-axis check uses height instead of width, also triggers on
                    // equality, and adds five times dValue1.
                    if (m_branch1_Height + m_branch1_Length - mainOffsetSurface * 0.5 >= m_length)
                    {
                        m_length = m_branch1_Height + m_branch1_Length - mainOffsetSurface * 0.5 + dValue1 * 5;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_length, 2));
                    }
                    // A major-axis boot whose height plus length exceeds its width, while height
                    // stays below width, has its height cut to width − length − dValue1. Width 10,
                    // length 4 and height 8 give 5.99. If the result would be zero or less, the
                    // type is switched to a straight tap, stored with the spaced wording and kept
                    // internally as STRAIGHT_TAP.
                    if (m_branch1_Height + m_branch1_Length > m_branch1_Width && m_branch1_Height < m_branch1_Width)
                    {
                        if (m_branch1_Width - m_branch1_Length - dValue1 <= 0)
                        {
                            m_branch_Type = "Straight Tap";
                            _bmECObject.SetStringValue("BRANCH_TYPE", m_branch_Type);
                            m_branch_Type = "STRAIGHT_TAP";
                        }
                        else
                        {
                            m_branch1_Height = m_branch1_Width - m_branch1_Length - dValue1;
                            _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", System.Math.Round(m_branch1_Height, 2));
                        }
                    }
                    if (m_branch1_Height + m_branch1_Length < m_branch1_Width && m_branch1_Height > m_branch1_Width)
                    {
                        m_branch1_Height = m_branch1_Width - dValue1;
                        _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", System.Math.Round(m_branch1_Height, 2));
                    }
                }
            }
            else if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                // A negative taper is reset to 0.
                if (m_taper1_Length < 0)
                {
                    m_taper1_Length = 0;
                    _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", System.Math.Round(m_taper1_Length, 2));
                }
                else if (m_taper1_Length > 0)
                {
                    // mainProbeWidth is the branch dimension grown by the taper's share at the
                    // main surface. If half the remaining body (less the reduction) minus dValue1
                    // is negative, the taper is cut to half of (body − reduction − branch
                    // dimension) minus dValue1. With branch 8, taper 2, branch length 10, main 12,
                    // body 8.5 and no reduction, the probe is 8.8 and dMax is −0.16, so the taper
                    // becomes 0.24.
                    double mainProbeWidth = subOffsetSurface + m_taper1_Length / m_branch1_Length * (m_branch1_Length - mainOffsetSurface * 0.5);
                    double dMax = (m_length - m_run_Reducing_Length - mainProbeWidth) * 0.5 - dValue1;
                    if (dMax < 0)
                    {
                        m_taper1_Length = (m_length - m_run_Reducing_Length - subOffsetSurface) * 0.5 - dValue1;
                        _bmECObject.SetDoubleValue("BRANCH1_TAPER_LENGTH", System.Math.Round(m_taper1_Length, 2));
                    }
                }
            }

            // The validator is built from branch 1's plane dimensions and angle, and is later
            // reused for branch 2 by changing its properties.
            HvacOvalTeeValidation valid = new HvacOvalTeeValidation(mainOffsetSurface, subOffsetSurface, m_branch1_Angle);
            double lowLimit = valid.CalculateBranchLengthLowLimit(0);
            lowLimit = lowLimit + Branch.LowestLength;

            // The branch length must reach the validator's limit plus Branch.LowestLength. Adding
            // 0.00499 before rounding to two decimals moves the value up to the next hundredth, so
            // 3.141 becomes 3.15.
            if (m_branch1_Length < lowLimit)
            {
                m_branch1_Length = System.Math.Round(lowLimit + 0.00499, 2);
                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            }

            // The validator is then given the branch length and either the boot length (branch
            // length less half the main dimension) or the taper. The minimum body length it
            // returns has the main and run clearances added to it.
            valid.BranchLength = m_branch1_Length;
            if (m_branch_Type_Boot)
            {
                valid.BootLength = m_branch1_Length - mainOffsetSurface * 0.5;
            }
            else
            {
                valid.TaperLength = m_taper1_Length;
            }
            lowLimit = valid.CalculateLengthLowLimit(m_run_Reducing_Length);
            lowLimit = lowLimit + Branch.LowestMainDistance + Branch.LowestRunDistance;

            // A body shorter than the limit is raised to it. Adding 0.004 before rounding pushes
            // most values upward, so 12.346 becomes 12.35.
            if (m_length < lowLimit)
            {
                m_length = System.Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            valid.TeeLength = m_length;

            // The offset's lower limit includes the main clearance. When the branch's wide side
            // faces the main's rounded side, it also includes the extra distance the validator
            // computes for that case.
            double offsetLowLimit = valid.CalculateBranchOffsetLowLimit(0);
            offsetLowLimit = offsetLowLimit + Branch.LowestMainDistance;

            // adjust branch offset low limit when main width is bigger than height or main width is smaller than height, the branch is flat to main round surface
            if ((m_main_Width > m_main_Height && m_branch1_Width < m_branch1_Height) || (m_main_Width < m_main_Height && m_branch1_Width > m_branch1_Height))
            {
                offsetLowLimit = offsetLowLimit + valid.CalculateBranchFlatToMainRoundDistance(m_main_Height, m_branch1_Width, m_branch1_Height, m_branch1_Angle);
            }

            if (m_branch1_Offset < offsetLowLimit)
            {
                m_branch1_Offset = System.Math.Round(offsetLowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
            }

            double offsetUpLimit = valid.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length);
            offsetUpLimit -= Branch.LowestRunDistance;

            // When the limits cross, the body is lengthened by the gap and the upper limit is
            // lifted to meet the lower. A lower limit of 7 and an upper limit of 5 add 2 to the
            // length and set the upper limit to 7.
            if (offsetLowLimit > offsetUpLimit)
            {
                m_length += offsetLowLimit - offsetUpLimit;
                m_length = System.Math.Round(m_length + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
                valid.TeeLength = m_length;
                offsetUpLimit += offsetLowLimit - offsetUpLimit;
            }

            // An offset beyond the upper limit is set to that limit minus dValue1, rounded to two
            // decimals.
            if (m_branch1_Offset > offsetUpLimit)
            {
                m_branch1_Offset = System.Math.Round(offsetUpLimit - dValue1, 2);
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
            }
            // The length limit is checked again after the offset steps, which may have changed the
            // validator's TeeLength.
            lowLimit = valid.CalculateLengthLowLimit(m_run_Reducing_Length);
            lowLimit = lowLimit + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = System.Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            
            // Branch 2 diameter validaton and re-calculate
            this.Check_Branch2_Diameter_Validation (diameterLowLimit, dValue1);

            // Branch 2 keeps branch 1's mainOffsetSurface and swaps in its own plane dimension.
            if (m_branch_Axis.Equals("MINOR"))
            {
                subOffsetSurface = m_branch2_Width;
            }
            else
            {
                subOffsetSurface = m_branch2_Height;
            }

            // Branch 2 repeats branch 1's boot and taper checks. If branch 1's checks have already
            // switched the type to STRAIGHT_TAP, these checks are skipped.
            if (m_branch_Type.Equals("BOOT_TAP"))
            {
                if (m_branch_Axis.Equals("MINOR"))
                {
                    if (m_branch2_Width + m_branch2_Length - mainOffsetSurface * 0.5 > m_length)
                    {
                        m_length = m_branch2_Width + m_branch2_Length - mainOffsetSurface * 0.5 + dValue1;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_length, 2));
                    }
                }
                else
                {
                    if (m_branch2_Height + m_branch2_Length - mainOffsetSurface * 0.5 >= m_length)
                    {
                        m_length = m_branch2_Height + m_branch2_Length - mainOffsetSurface * 0.5 + dValue1 * 5;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_length, 2));
                    }
                    if (m_branch2_Height + m_branch2_Length > m_branch2_Width && m_branch2_Height < m_branch2_Width)
                    {
                        if (m_branch2_Width - m_branch2_Length - dValue1 <= 0)
                        {
                            m_branch_Type = "Straight Tap";
                            _bmECObject.SetStringValue("BRANCH_TYPE", m_branch_Type);
                            m_branch_Type = "STRAIGHT_TAP";
                        }
                        else
                        {
                            m_branch2_Height = m_branch2_Width - m_branch2_Length - dValue1;
                            _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", System.Math.Round(m_branch2_Height, 2));
                        }
                    }
                    if (m_branch2_Height + m_branch2_Length < m_branch2_Width && m_branch2_Height > m_branch2_Width)
                    {
                        m_branch2_Height = m_branch2_Width - dValue1;
                        _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", System.Math.Round(m_branch2_Height, 2));
                    }
                }
            }
            else if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                if (m_taper2_Length < 0)
                {
                    m_taper2_Length = 0;
                    _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", System.Math.Round(m_taper2_Length, 2));
                }
                else if (m_taper2_Length > 0)
                {
                    double mainProbeWidth = subOffsetSurface + m_taper2_Length / m_branch2_Length * (m_branch2_Length - mainOffsetSurface * 0.5);
                    double dMax = (m_length - m_run_Reducing_Length - mainProbeWidth) * 0.5 - dValue1;
                    if (dMax < 0)
                    {
                        m_taper2_Length = (m_length - m_run_Reducing_Length - subOffsetSurface) * 0.5 - dValue1;
                        _bmECObject.SetDoubleValue("BRANCH2_TAPER_LENGTH", System.Math.Round(m_taper2_Length, 2));
                    }
                }
            }

            // The same validator is pointed at branch 2's plane dimension and angle. Its branch
            // length, boot or taper, and tee length are refreshed before each limit is computed.
            valid.BranchHeight = subOffsetSurface;
            valid.BranchAngle = m_branch2_Angle;
            lowLimit = valid.CalculateBranchLengthLowLimit(0);
            lowLimit = lowLimit + Branch.LowestLength;
            if (m_branch2_Length < lowLimit)
            {
                // Branch 2's minimum length is rounded with +0.004, so 3.142 becomes 3.15.
                m_branch2_Length = System.Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
            }

            valid.BranchLength = m_branch2_Length;
            if (m_branch_Type_Boot)
            {
                valid.BootLength = m_branch2_Length - mainOffsetSurface * 0.5;
            }
            else
            {
                valid.TaperLength = m_taper2_Length;
            }

            lowLimit = valid.CalculateLengthLowLimit(m_run_Reducing_Length);
            lowLimit = lowLimit + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowLimit)
            {
                m_length = System.Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            valid.TeeLength = m_length;
            
            offsetLowLimit = valid.CalculateBranchOffsetLowLimit(0);
            offsetLowLimit = offsetLowLimit + Branch.LowestMainDistance;

            if ((m_main_Width > m_main_Height && m_branch2_Width < m_branch2_Height) || (m_main_Width < m_main_Height && m_branch2_Width > m_branch2_Height))
            {
                offsetLowLimit = offsetLowLimit + valid.CalculateBranchFlatToMainRoundDistance(m_main_Height, m_branch2_Width, m_branch2_Height, m_branch2_Angle);
            }

            if (m_branch2_Offset < offsetLowLimit)
            {
                m_branch2_Offset = System.Math.Round(offsetLowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            }

            offsetUpLimit = valid.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length);
            offsetUpLimit -= Branch.LowestRunDistance;

            // As for branch 1, crossing offset limits lengthen the body by the gap before branch
            // 2's offset is capped.
            if (offsetLowLimit > offsetUpLimit)
            {
                m_length += offsetLowLimit - offsetUpLimit;
                m_length = System.Math.Round(m_length + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
                valid.TeeLength = m_length;
                offsetUpLimit += offsetLowLimit - offsetUpLimit;
            }

            if (m_branch2_Offset > offsetUpLimit)
            {
                m_branch2_Offset = System.Math.Round(offsetUpLimit - dValue1, 2);
                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            }

            lowLimit = valid.CalculateLengthLowLimit(m_run_Reducing_Length);
            lowLimit = lowLimit + Branch.LowestMainDistance + Branch.LowestRunDistance;

            if (m_length < lowLimit)
            {
                m_length = System.Math.Round(lowLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            
            // apply manufacturer specific values
            if (imperialFlag) {
                // The manufacturer pass runs last so that its formulas override the generic limits
                // applied above.
                GetLindabValues();
            }
        }
    }
}
