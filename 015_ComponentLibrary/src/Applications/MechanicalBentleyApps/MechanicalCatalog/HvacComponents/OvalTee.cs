/*
 * Models an oval duct tee as three oval ports: a main end, a run end and a branch. It also builds
 * the body, insulation, end preparations and centerline geometry. setFittingDefaults reads every
 * dimension from the EC object into the m_ fields, clamps them, and writes corrected values back
 * to the same properties; for imperial placement it may then overwrite lengths, codes and
 * descriptions from the current construction specification. Setup calls it and then places the
 * ports and placement points from those fields. Create3DElements calls Setup first, so
 * CreateInsulation and CreateCenterLine, which it calls afterwards, read fields and port locations
 * that are already up to date.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Comp = Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// The OvalTee represents an Oval Tee fitting that can be placed directly into a 3D model. It inherits base information regarding 3D elements 
    /// from HvacComponent and defines the Oval Tee specific behavior for 3D placement: ports, placement points, 3D physical Oval Tee data, 
    /// insulation and 3D centerline information.
    /// </summary>

    public class OvalTee : HvacComponent
    {
        #region Class Variables
        /// <summary>
        /// Set to true by Setup; none of the shown code reads it.
        /// </summary>
        private bool m_initialized = false;

        private double m_main_Width;
        private double m_main_Height;
        private double m_run_Width;
        private double m_run_Height;
        /// <summary>
        /// Length at the run end of the main over which the section changes from main size to run
        /// size. setFittingDefaults resets it to zero on every call, so it is non-zero only when a
        /// reduction was computed.
        /// </summary>
        private double m_run_Reducing_Length;
        private double m_branch_Width;
        private double m_branch_Height;
        /// <summary>
        /// Overall length along X, from the main port at the origin to the run port at
        /// (m_tee_Length, 0, 0).
        /// </summary>
        private double m_tee_Length;
        private double m_angle;
        /// <summary>
        /// X distance from the main port to the point where the branch centerline meets the main
        /// axis. Setup also uses it as the branch weld placement point.
        /// </summary>
        private double m_branch_Offset;
        /// <summary>
        /// Length of the branch measured from the main axis to the branch port, along the branch
        /// direction.
        /// </summary>
        private double m_branch_Length;
        /// <summary>
        /// True only when the normalized branch type is "BOOT_TAP". It selects whether the
        /// validation helper gets a boot length or a taper length.
        /// </summary>
        private bool m_branch_Type_Boot;
        /// <summary>
        /// Extra half-width added on each side of the branch base for a tapered tap.
        /// setFittingDefaults zeroes it for boot and straight taps.
        /// </summary>
        private double m_taper_Length;
        /// <summary>
        /// Upper-cased axis text. "MINOR" turns the branch about Z into the XY plane. Every other
        /// value, not just "MAJOR", is treated as the major-axis case in the geometry code.
        /// </summary>
        private string m_branch_Axis;
        /// <summary>
        /// Upper-cased branch type with spaces replaced by underscores, so the comparisons below
        /// only need the underscore forms.
        /// </summary>
        private string m_branch_Type;
        #endregion

        #region Parts List
        /// <summary>
        /// Port objects shared with the base class's _ports list. Setup re-reads them from that
        /// list by index.
        /// </summary>
        protected Comp.OvalGasPort mainPort;
        protected Comp.OvalGasPort runPort;
        protected Comp.OvalGasPort branchPort;
        #endregion

        /// <summary>
        /// Adds the ports in the fixed order main, run, branch with IDs 1 to 3. Setup depends on
        /// this order when it reads _ports[0..2].
        /// </summary>
        public OvalTee()
        {
            this._discipline = (ushort)Comp.BMdDiscipline.HvacDiscipline;
            mainPort = new Comp.OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new Comp.OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            branchPort = new Comp.OvalGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);

        }

        #region Setup / Placement Points
        /// <summary>
        /// This method is called when an Oval Tee is placed into the 3D Model.  It reads and validates the fitting properties, then sets the 
        /// location, direction and size of the main, run and branch ports. PlacementPoints are added for each Port and at the branch weld point.
        /// </summary>
        public override void Setup()
        {
            // The flag is set here, and nothing below depends on it.
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // The base setup runs before the ports are re-read, so the fields afterwards point at
            // whatever objects _ports then holds.
            base.Setup();

            // The cast yields null if the first entry is not an oval port, which is why each port
            // block below checks for null.
            mainPort = (_ports[0] as Comp.OvalGasPort);

            // The run and branch fields are re-read only when the list holds exactly three ports;
            // otherwise they keep their previous objects.
            if (_ports.Count == 3)
            {
                runPort = (_ports[1] as Comp.OvalGasPort);
                branchPort = (_ports[2] as Comp.OvalGasPort);
            }

            // Every dimension used below comes from this call, so it must run before any port is
            // positioned.
            setFittingDefaults();

            if (mainPort != null)
            {

                // The main port sits at the origin and faces -X, with +Z as its up orientation.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
            }
            if (runPort != null)
            {

                // The run port sits at the far end of the main, facing +X, so the main axis runs
                // along X from 0 to m_tee_Length.
                runPort.Location = DPoint3d.FromXYZ(m_tee_Length, 0.0, 0.0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
            }

            // The angle is stored in degrees. Its sine and cosine split the branch length into an
            // along-main part and a sideways part.
            double angleRadian = m_angle * Math.PI / 180.0;
            double cosAngle = Math.Cos(angleRadian);
            double sinAngle = Math.Sin(angleRadian);

            Comp.BMCursor cursor = new Comp.BMCursor();
            DPoint3d branchPointLocation = DPoint3d.FromXYZ(0, 0, 0);
            // The branch port is m_branch_Length from the weld point along the branch. With offset
            // 10, length 8 and angle 45: X = 10 + 8 × 0.7071 = 15.657, and the sideways offset is
            // also 5.657. At 90 degrees X stays at 10 (up to rounding) and the full 8 goes
            // sideways.
            branchPointLocation.X = m_branch_Offset + m_branch_Length * cosAngle;
            if (m_branch_Axis.Equals("MINOR"))
            {
                // On the minor axis the branch leaves toward -Y. The cursor is turned about Z by
                // the negative angle to match.
                branchPointLocation.Y = branchPointLocation.Y - m_branch_Length * sinAngle;
                cursor.Rotate(Comp.BMdCursorDirection.ZAxis, -angleRadian);
            }
            else
            {
                // On the major axis the branch leaves toward -Z. The cursor is turned about Y by
                // the positive angle instead.
                branchPointLocation.Z = branchPointLocation.Z - m_branch_Length * sinAngle;
                cursor.Rotate(Comp.BMdCursorDirection.YAxis, angleRadian);
            }

            // Column 0 of the rotated cursor matrix is used as the branch port's facing direction,
            // and column 2 as its up orientation.
            DVector3d direction = cursor.Orientation.GetColumn(0);
            DVector3d orientation = cursor.Orientation.GetColumn(2);

            // Both vectors are normalized before use, so the port never receives a scaled vector.
            orientation.NormalizeInPlace();
            direction.NormalizeInPlace();

            // The branch location and vectors are computed even when there is no branch port; they
            // are only applied when one exists.
            if (branchPort != null)
            {

                branchPort.Location = branchPointLocation;
                branchPort.Orientation = orientation;
                branchPort.Direction = direction;
                branchPort.Height = m_branch_Height;
                branchPort.Width = m_branch_Width;

            }

            // Clearing first keeps repeated Setup calls from piling up duplicate points. The list
            // is rebuilt in the order main, run, branch, then weld point.
            _placementPoints.Clear();

            //Add Ports to be placement Points
            Comp.PlacementPoint mainPlacementPoint = new Comp.PlacementPoint(mainPort);
            // These three points are built from the port fields without a null check, unlike the
            // port blocks above.
            mainPlacementPoint.IsPort = true;
            _placementPoints.Add(mainPlacementPoint);

            Comp.PlacementPoint runPlacementPoint = new Comp.PlacementPoint(runPort);
            runPlacementPoint.IsPort = true;
            _placementPoints.Add(runPlacementPoint);

            Comp.PlacementPoint branchPlacementPoint = new Comp.PlacementPoint(branchPort);
            branchPlacementPoint.IsPort = true;
            _placementPoints.Add(branchPlacementPoint);

            // Add weld point
            branchPointLocation = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            // The weld point lies on the main axis at the branch offset. It is flagged as a
            // non-port point so it is not treated as a connection.
            Comp.PlacementPoint branchWeldPlacementPoint = new Comp.PlacementPoint(branchPointLocation);
            branchWeldPlacementPoint.IsPort = false;
            _placementPoints.Add(branchWeldPlacementPoint);

        }
        #endregion

        #region CalculateLateralBranch
        /// <summary>
        /// This method is called by the GetLindabValues method only when the angle between the main and branch is not 
        /// equal to 90 degrees. The requirement of distance between the main and branch would determine the length of branch and the tee length. Furthermore, 
        /// it calculates some other EC properties keeping the consistence of the angle.
        /// </summary>
        private void CalculateLateralBranch()
        {
            // Set ManufacturerName
            double wallThickness = GetWallThickness();
            // The manufacturer is written before any branching. The major-axis case below clears
            // it again, together with the code, description and specification.
            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");

            // Only a minor-axis straight tap gets lateral values. Other minor-axis branch types
            // leave the properties as they were, apart from the manufacturer set above.
            if (m_branch_Axis.Equals("MINOR"))
            {
                if (m_branch_Type.Equals("STRAIGHT_TAP") || m_branch_Type.Equals("STRAIGHT TAP"))
                {
                    double angleRadian = Angle.DegreesToRadians(m_angle);
                    double branchSpecialMainToBranchDistance = HvacUtil.ConvertValue(2.5);

                    // This simplifies to 2.5 + (bw+2t)/(2·tan a) + (mw+2t)/(2·sin a), where the
                    // constants pass through ConvertValue. With a = 45 degrees, branch width 6,
                    // main width 10 and no wall (constants taken as given): 2.5 + 3 + 7.071 =
                    // 12.571.
                    m_branch_Length = (branchSpecialMainToBranchDistance * Math.Tan(angleRadian) + (m_branch_Width + (wallThickness * 2.0)) * 0.5) / Math.Tan(angleRadian) + ((m_main_Width + (wallThickness * 2.0)) * 0.5) / Math.Sin(angleRadian);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
                    // The tee length is the branch footprint along the main, (bw+2t)/sin a, plus
                    // 4. With the same numbers: 6/0.7071 + 4 = 12.485.
                    m_tee_Length = ((m_branch_Width + (wallThickness * 2.0)) * (1 / Math.Sin(angleRadian))) + HvacUtil.ConvertValue(4);
                    // This places the branch so that it is centered on the main once the slant is
                    // accounted for. With the same numbers: 12.485 − (5 + 6.243) = 1.243.
                    m_branch_Offset = m_tee_Length - (((m_main_Width + (wallThickness * 2.0)) / 2.0) / Math.Tan(angleRadian) + m_tee_Length / 2.0);
                    _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                    // Equal main and run sizes mean there is no reducer, so the length computed
                    // above is written unchanged.
                    if (m_main_Width == m_run_Width && m_main_Height == m_run_Height)
                    {
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        // A non-zero wall thickness selects the insulated code and description
                        // variant, which appends the thickness to the code.
                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTVI-" + m_angle + "-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval tee with lateral oval tap on minor axis");

                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTV-" + m_angle + "-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with lateral oval tap on minor axis");
                        }

                    }
                    else
                    {
                        // A reducing tee is lengthened by the reducer section computed earlier in
                        // the spec pass. The branch offset written above is not changed by this.
                        m_tee_Length += m_run_Reducing_Length;
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTVI-" + m_angle + "-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval reducing tee with oval straight tap on minor axis");

                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTV-" + m_angle + "-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with lateral oval tap on minor axis");
                        }

                    }
                }
            }
            else if (m_branch_Axis.Equals("MAJOR"))
            {
                // The major-axis lateral case has no table values, so the identifying strings are
                // blanked.
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                _bmECObject.SetStringValue("DESCRIPTION", "");
                _bmECObject.SetStringValue("MANUFACTURER", "");
                _bmECObject.SetStringValue("SPECIFICATION", "");
            }
        }
        #endregion

        #region CalculateStraightBranch
        /// <summary>
        /// This method is called by the GetLindabValues method only when the angle between the main and branch is 90 degrees. 
        /// It calculates the length of branch and the tee length for the straight tap case. Furthermore, it calculates some other EC properties keeping 
        /// the consistence of the angle.
        /// </summary>
        private void CalculateStraightBranch()
        {
            // Set ManufacturerName
            double wallThickness = GetWallThickness();
            // The manufacturer is set up front. Any branch-type or axis combination not handled
            // below clears it again with the other identifiers.
            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");

            if (m_branch_Axis.Equals("MINOR"))
            {
                if (m_branch_Type.Equals("STRAIGHT_TAP") || m_branch_Type.Equals("STRAIGHT TAP"))
                {
                    // The branch reaches from the main axis to half the outside main width, plus a
                    // converted 2. For main width 10 with no wall, that gives 5 + 2 = 7.
                    m_branch_Length = ((m_main_Width + (wallThickness * 2.0)) / 2.0) + HvacUtil.ConvertValue(2.0);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                    // The tee is treated as reducing when either the main and run widths or the
                    // main and run heights differ.
                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        // The length is the outside branch width plus a converted 4, plus the
                        // reducer. With branch width 6, no wall and no reducer, that gives 10.
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(4) + m_run_Reducing_Length;
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval straight tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORT-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval straight tap on minor axis");
                        }

                        // The offset centers the branch on the part of the main before the
                        // reducer, so the reducer length is left out here.
                        m_branch_Offset = (m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(4)) / 2.0;
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                    }
                    else
                    {
                        // In the non-reducing case the branch sits exactly at mid-length. For a
                        // length of 10 the offset is 5.
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(4);
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                        m_branch_Offset = m_tee_Length / 2.0;
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval straight tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOT-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval straight tap on minor axis");
                        }
                    }

                }
                else if (m_branch_Type.Equals("BOOT_TAP") || m_branch_Type.Equals("BOOT TAP"))
                {
                    // A boot tap reaches a converted 6 past half the outside main width, instead
                    // of the 2 used for a straight tap.
                    m_branch_Length = ((m_main_Width + (wallThickness * 2.0)) / 2.0) + HvacUtil.ConvertValue(6);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        // The boot needs a converted 10 of extra main length rather than 4.
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(10) + m_run_Reducing_Length;
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTBSI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval boot tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTBS-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval boot tap on minor axis");
                        }

                        // Unlike the straight tap, the boot offset is half the outside branch
                        // width plus a converted 8. Both the reducing and non-reducing cases use
                        // this same formula. For branch width 6 it gives 3 + 8 = 11 within a
                        // length of 16.
                        m_branch_Offset = (m_branch_Width + (wallThickness * 2.0)) / 2.0 + HvacUtil.ConvertValue(8);
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                    }
                    else
                    {
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(10);
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                        m_branch_Offset = (m_branch_Width + (wallThickness * 2.0)) / 2.0 + HvacUtil.ConvertValue(8);
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTBSI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval boot tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTBS-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval boot tap on minor axis");
                        }
                    }
                }
                else if (m_branch_Type.Equals("EXPANDED_BASE_TAP") || m_branch_Type.Equals("EXPANDED_BASE_TAP"))
                {
                    // The expanded-base tap uses the boot's branch length. Its taper is set to
                    // half that length, so a branch length of 11 gives a taper of 5.5, which the
                    // geometry code then uses to widen the base.
                    m_branch_Length = ((m_main_Width + (wallThickness * 2.0)) / 2.0) + HvacUtil.ConvertValue(6);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
                    m_taper_Length = m_branch_Length * 0.5;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);

                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(10) + m_run_Reducing_Length;
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTSTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval expanded base concentric tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTST-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval expanded base concentric tap on minor axis");
                        }

                        // The offset centers the branch on the non-reducing part of the main,
                        // which is branch width plus 10 long.
                        m_branch_Offset = (m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(10)) / 2.0;
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                    }
                    else
                    {
                        m_tee_Length = m_branch_Width + (wallThickness * 2.0) + HvacUtil.ConvertValue(10);
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                        m_branch_Offset = m_tee_Length / 2.0;
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTSTI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval expanded base concentric tap on minor axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTST-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval expanded base concentric tap on minor axis");
                        }
                    }
                }
                else
                {
                    // Any other minor-axis branch type gets no values, and the identifying strings
                    // are blanked.
                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                    _bmECObject.SetStringValue("DESCRIPTION", "");
                    _bmECObject.SetStringValue("MANUFACTURER", "");
                    _bmECObject.SetStringValue("SPECIFICATION", "");
                }

            }
            else if (m_branch_Axis.Equals("MAJOR"))
            {
                // The type is compared only against the underscore form here. That is enough
                // because setFittingDefaults has already replaced spaces with underscores.
                if (m_branch_Type.Equals("STRAIGHT_TAP"))
                {
                    // On the major axis the main and branch heights take the place that the widths
                    // have in the minor-axis formulas.
                    m_branch_Length = ((m_main_Height + (wallThickness * 2.0)) / 2.0) + HvacUtil.ConvertValue(2.0);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

                    m_tee_Length = m_branch_Height + (wallThickness * 2.0) + HvacUtil.ConvertValue(4);
                    // The offset is half the non-reducing length and is computed before the
                    // reducer is added, so it stays centered on the straight part of the main.
                    m_branch_Offset = m_tee_Length / 2.0;

                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        m_tee_Length += m_run_Reducing_Length;
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTMI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval straight tap on major axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORTM-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval reducing tee with oval straight tap on major axis");
                        }

                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                    }
                    else
                    {
                        _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                        _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);

                        if (wallThickness != 0.0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTMI-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval straight tap on major axis");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOTM-" + m_main_Width + "-" + m_main_Height + "-" + m_run_Width + "-" + m_run_Height + "-" + m_branch_Width + "-" + m_branch_Height);
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval tee with oval straight tap on major axis");
                        }
                    }
                }
                else
                {
                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                    _bmECObject.SetStringValue("DESCRIPTION", "");
                    _bmECObject.SetStringValue("MANUFACTURER", "");
                    _bmECObject.SetStringValue("SPECIFICATION", "");
                }
            }
        }
        #endregion

        #region Check functions
        /// <summary>
        /// This method is to check the wall construction in the Lindab construction specification.
        /// </summary>
        private void checkContructionConfiguration()
        {
            // Reads the specification name from the shared API instance, which GetLindabValues may
            // just have updated.
            BMECApi api = BMECApi.Instance;
            string specName = api.CurrentSpecName;
            // Every comparison in this method is a case-insensitive substring test on the
            // lower-cased name.
            if (specName.ToLower().Contains("lindab"))
            {
                if (specName.ToLower().Contains("doublewall"))
                {
                    // COMPONENT_TYPE is overwritten only when it does not already contain the
                    // matching wall word. A value the user chose that fits the spec is kept.
                    string componentType = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!componentType.ToLower().Contains("double"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (specName.ToLower().Contains("singlewall"))
                {
                    string componentType = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!componentType.ToLower().Contains("single"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// This method sets the connection type to male for three ports.
        /// </summary>
        private void SetEndprepValues()
        {
            // Used only on the specification path. All three ports get the same male end type and
            // a length of 2 in model units, without conversion, so the ports must already be
            // non-null.
            mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2;

            runPort.EndPreparation = "HVAC_MALE_END";
            runPort.EndPreparationLength = 2;

            branchPort.EndPreparation = "HVAC_MALE_END";
            branchPort.EndPreparationLength = 2;
        }

        /// <summary>
        /// This method does some other work for user's selecting the fitting in Lindab construction specification.
        /// </summary>
        private void GetLindabValues()
        {
            // Called at the end of setFittingDefaults, after all clamping. The values it writes
            // are therefore not clamped again.
            BMECApi api = BMECApi.Instance;
            string specName = "";
            specName = GetPropertyAsString("SPECIFICATION", false);
            // A null property value stops the whole step, so none of the specification values are
            // written.
            if (specName == null)
            {
                return;
            }

            // A non-empty value on the part replaces the API's current specification, a shared
            // setting. An empty value falls back to reading that setting instead.
            if (specName != "")
            {
                api.CurrentSpecName = specName;
            }
            else
            {
                specName = api.CurrentSpecName;
            }

            // Runs after the specification name is settled, because it reads the name back from
            // the API.
            checkContructionConfiguration();

            if (specName.ToLower().Contains("lindab"))
            {
                // Specification names that also contain "safe" get no computed values; only the
                // device code is blanked.
                if (!specName.ToLower().Contains("safe"))
                {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", specName);

                    // This recomputes the reducer length that setFittingDefaults produced, using
                    // converted units. For main 20×10 and run 14×8, the width difference 6 beats
                    // the height difference 2, giving 3 + 6 = 9.
                    if (m_main_Width != m_run_Width || m_main_Height != m_run_Height)
                    {
                        if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                        {
                            m_run_Reducing_Length = (m_main_Width - m_run_Width) * 0.5 + HvacUtil.ConvertValue(6);
                        }
                        else
                        {
                            m_run_Reducing_Length = (m_main_Height - m_run_Height) * 0.5 + HvacUtil.ConvertValue(6);
                        }

                        // Any reducer shorter than a converted 4 is raised to 4, so a real
                        // reduction always has a usable length.
                        if (m_run_Reducing_Length < HvacUtil.ConvertValue(4))
                        {
                            m_run_Reducing_Length = HvacUtil.ConvertValue(4);
                        }
                    }

                    // The test is an exact equality in degrees. Any other angle, including values
                    // a hair away from 90, takes the lateral path.
                    if (m_angle == 90)
                    {
                        CalculateStraightBranch();
                    }
                    else
                    {
                        CalculateLateralBranch();
                    }

                }
                else
                {
                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                }
            }
        }
        #endregion

        #region 3DElements
        /// <summary>
        /// Setup is called first, so every field and port is refreshed from the current properties
        /// before any geometry is built.
        /// </summary>
        public override List<Comp.ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<Comp.ElementHolder> elements = new List<Comp.ElementHolder>();
            Setup();

            // A small converted amount is subtracted from the branch base depth when the branch
            // and main depths match. This keeps the two surfaces from sharing the same depth.
            double smallValue = HvacUtil.ConvertValue(0.002);

            //Creat Body

            Comp.BMechEndData startData = new Comp.BMechEndData();
            // Both ends of the main use oval sections. Width maps to Width and the stored height
            // maps to Depth.
            startData.Width = m_main_Width;
            startData.Depth = m_main_Height;
            startData.Shape = Comp.BMdEndShape.Oval;

            Comp.BMechEndData endData = new Comp.BMechEndData();
            endData.Width = m_run_Width;
            endData.Depth = m_run_Height;
            endData.Shape = Comp.BMdEndShape.Oval;

            Comp.BMGatheredElement gathered = _app.CreateGatheredElement();
            gathered.isHVAC = true;

            gathered.Cursor.Initialize();
            gathered.Cursor.Location = DPoint3d.Zero;

            // add reducing part of the main
            if (m_run_Reducing_Length > 0.001)
            {
                // The reducer is drawn first. It starts where the straight main ends and runs the
                // last m_run_Reducing_Length of the tee, changing from main size to run size.
                gathered.Cursor.Location = DPoint3d.FromXYZ(m_tee_Length - m_run_Reducing_Length, 0, 0);
                gathered.AddSurface(startData, endData, DPoint3d.Zero, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_run_Reducing_Length);
                // The cursor is reset after the reducer, so the straight part starts again from
                // the origin with the default axes.
                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;
            }

            // main part of the main
            gathered.AddSurface(startData, startData, DPoint3d.Zero, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_tee_Length - m_run_Reducing_Length);

            // The straight main spans from 0 to tee length minus reducer. The body set is saved at
            // a point half the main width along the cursor's Y axis.
            gathered.Cursor.Location = DPoint3d.Zero;
            gathered.SaveBodySet(gathered.Cursor.TranslatePointByDirection(gathered.Cursor.Location, Comp.BMdCursorDirection.YAxis, startData.Width / 2.0), 0);

            Comp.BMechEndData end1Data = new Comp.BMechEndData();
            end1Data.Shape = Comp.BMdEndShape.Oval;

            Comp.BMechEndData end2Data = new Comp.BMechEndData();
            end2Data.Shape = Comp.BMdEndShape.Oval;

            // Creat nozzle
            DPoint3d tempPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            // The cursor is reset before being turned, so the branch rotation does not build on
            // the main's cursor state.
            gathered.Cursor.Initialize();
            end2Data.Width = m_branch_Width;
            end2Data.Depth = m_branch_Height;

            // On the minor axis the base depth matches the branch height, and the base grows in
            // width. This matches the Z rotation used by Setup for the branch port.
            if (m_branch_Axis.Equals("MINOR"))
            {
                end1Data.Depth = m_branch_Height;
                gathered.Cursor.Rotate(Comp.BMdCursorDirection.ZAxis, Angle.DegreesToRadians(-m_angle));

                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    // A boot is drawn as a body whose base is widened by the branch length. Its
                    // start is pulled back half a branch length along X, and tempPoint shifts it
                    // half a branch length sideways.
                    tempPoint = DPoint3d.FromXYZ(0.0, m_branch_Length * 0.5, 0.0);
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
                    end1Data.Width = m_branch_Width + m_branch_Length;

                    // When branch and main heights match within 0.001, the base depth is shrunk by
                    // the small value computed above.
                    if (Math.Abs(m_branch_Height - m_main_Height) < 0.001)
                    {
                        end1Data.Depth -= smallValue;
                    }
                }
                else
                {
                    // A tapered tap widens the base by the taper on each side. For a branch width
                    // of 6 and a taper of 2, the base is 10 wide, narrowing to 6 at the port.
                    if (m_taper_Length > 0)
                    {
                        end1Data.Width = m_branch_Width + m_taper_Length * 2;

                        if (Math.Abs(m_branch_Height - m_main_Height) < 0.001)
                        {
                            end1Data.Depth -= smallValue;
                        }
                    }
                    else
                    {
                        end1Data.Width = m_branch_Width;
                    }

                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
                }
            }
            else
            {
                // On the major axis the base grows in depth instead of width, and the cursor turns
                // about Y by the positive angle.
                end1Data.Width = m_branch_Width;
                gathered.Cursor.Rotate(Comp.BMdCursorDirection.YAxis, Angle.DegreesToRadians(m_angle));

                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    tempPoint = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Length * 0.5);
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
                    end1Data.Depth = m_branch_Height + m_branch_Length;
                }
                else
                {
                    // With zero taper this leaves the base depth equal to the branch height,
                    // giving a straight nozzle.
                    end1Data.Depth = m_branch_Height + m_taper_Length * 2;
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
                }
            }

            // The nozzle runs m_branch_Length from the base on the main to the port-sized end.
            // tempPoint stays at the origin except for boots.
            gathered.AddSurface(end1Data, end2Data, tempPoint, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_branch_Length);

            gathered.SaveBodySet(gathered.Cursor.Location, 0);
            elements.Add(gathered.Create());

            // Only the body's surface area counts toward the outside area. Insulation is added to
            // the element list after this call and is not counted.
            CalculateOutsideSurfaceArea(gathered.SurfaceArea);
            SetTypeAndSymbology(ref elements, Comp.BMdGraphicsType.SurfaceAndEnd);

            //Creat insulation element
            if (_insulationThickness != 0 && CheckInsulationThickness())
            {
                // Insulation is built only when a thickness is set and CheckInsulationThickness
                // accepts the current dimensions. A null result is skipped rather than added.
                List<Comp.ElementHolder> insulationElements = CreateInsulation();
                if (insulationElements != null)
                {
                    elements.AddRange(insulationElements);
                }
            }

            //CreatEndPrep
            elements.AddRange(CreateHvacEndPreps());

            // Creat Center line
            if (_addcenterline)
            {
                // Called after Setup, so it uses port locations and the offset from this same
                // pass.
                elements.AddRange(CreateCenterLine());
            }

            return elements;
        }

        /// <summary>
        /// This method is to creat the 3d centerline for the selected part.
        /// </summary>
        public List<Comp.ElementHolder> CreateCenterLine()
        {
            // Draws one line along the main between the main and run ports, then one from the
            // branch's start on the main axis out to the branch port.
            List<Comp.ElementHolder> elements = new List<Comp.ElementHolder>();

            elements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            DPoint3d branchStartPoint = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);

            // A negative offset on a slanted branch puts the axis crossing before the main port.
            // The start is then moved to X = 0, dropped in Z by offset × tan(angle). For offset −2
            // at 45 degrees the start becomes (0, 0, −2).
            if (m_branch_Offset < 0 && m_angle <= 89.9)
            {
                double tanvalue = Math.Tan(m_angle * Math.PI / 180.0);

                branchStartPoint = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Offset * tanvalue);
            }

            elements.Add(_app.CreateLineElement(branchStartPoint, branchPort.Location));

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, Comp.BMdGraphicsType.Centerline);
            }

            return elements;
        }

        /// <summary>
        /// This method determins whether the user's input is acceptable for the fitting's insulation thickness.
        /// </summary>
        public bool CheckInsulationThickness()
        {
            // For imperial parts of the named manufacturer the check is skipped and insulation is
            // always accepted.
            string ManufactureName = GetPropertyAsString("MANUFACTURER", false);

            if (imperialFlag && ManufactureName == "Lindab")
            {
                return true;
            }

            if (_insulationThickness != 0)
            {
                double mainHeight = m_main_Height;
                double branchHeight = m_branch_Height;

                // The helper is given the cross-section dimension along which the branch joins:
                // heights for the major axis, widths for the minor axis.
                if (m_branch_Axis.Equals("MINOR"))
                {
                    mainHeight = m_main_Width;
                    branchHeight = m_branch_Width;
                }

                double thickness = _insulationThickness;
                // The helper is built from the main and branch dimensions and the angle. Each
                // check below asks it for a limit, and the properties it needs are assigned before
                // each later request.
                HvacOvalTeeValidation part = new HvacOvalTeeValidation(mainHeight, branchHeight, m_angle);

                double distanceLimit = part.CalculateBranchLengthLowLimit(thickness);

                // Each comparison is strict, so a value exactly on a limit also rejects the
                // insulation. The first failing check returns false.
                if (m_branch_Length <= distanceLimit)
                {
                    return false;
                }
                else
                {
                    part.BranchLength = m_branch_Length;

                    if (m_branch_Type_Boot)
                    {
                        // For a boot, the helper gets the part of the branch that sticks out past
                        // half the main dimension. For a branch length of 11 and a main of 10,
                        // that is 6.
                        part.BootLength = m_branch_Length - mainHeight * 0.5;
                    }
                    else
                    {
                        part.TaperLength = m_taper_Length;
                    }

                    // Insulation on both sides adds twice its thickness to the reducer allowance
                    // used for the minimum tee length.
                    distanceLimit = part.CalculateLengthLowLimit(m_run_Reducing_Length + thickness * 2);

                    if (m_tee_Length <= distanceLimit)
                    {
                        return false;
                    }
                    else
                    {
                        part.TeeLength = m_tee_Length;
                        distanceLimit = part.CalculateBranchOffsetLowLimit(thickness);

                        if (m_branch_Offset <= distanceLimit)
                        {
                            return false;
                        }
                        else
                        {
                            // The offset must stay strictly below this upper limit. Only one
                            // thickness is added to the reducer allowance here.
                            distanceLimit = part.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length + thickness);

                            if (m_branch_Offset >= distanceLimit)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method creats the 3D insulation element for the oval tee.
        /// </summary>
        public override List<Comp.ElementHolder> CreateInsulation()
        {
            // Mirrors Create3DElements' body and nozzle steps, with every cross-section grown by
            // twice the insulation thickness. Lengths, offsets and cursor positions stay the same.
            // It reads the fields set by the preceding Setup and does not add to the surface area.
            List<Comp.ElementHolder> elements = new List<Comp.ElementHolder>();

            double smallValue = HvacUtil.ConvertValue(0.002);

            //Creat insulation Body
            Comp.BMechEndData startData = new Comp.BMechEndData();

            // A 20×10 main with an insulation thickness of 1 becomes a 22×12 insulation section.
            startData.Width = m_main_Width + (_insulationThickness * 2);
            startData.Depth = m_main_Height + (_insulationThickness * 2);
            startData.Shape = Comp.BMdEndShape.Oval;

            Comp.BMechEndData endData = new Comp.BMechEndData();
            endData.Width = m_run_Width + (_insulationThickness * 2);
            endData.Depth = m_run_Height + (_insulationThickness * 2);
            endData.Shape = Comp.BMdEndShape.Oval;

            Comp.BMGatheredElement gathered = _app.CreateGatheredElement();

            gathered.Cursor.Initialize();
            gathered.Cursor.Location = DPoint3d.Zero;

            // add reducing part of the main
            if (m_run_Reducing_Length > 0.001)
            {
                // The insulation reducer covers the same span as the body reducer, from insulated
                // main size down to insulated run size.
                gathered.Cursor.Location = DPoint3d.FromXYZ(m_tee_Length - m_run_Reducing_Length, 0, 0);
                gathered.AddSurface(startData, endData, DPoint3d.Zero, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_run_Reducing_Length);
                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;
            }

            // main part of the main
            gathered.AddSurface(startData, startData, DPoint3d.Zero, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_tee_Length - m_run_Reducing_Length);

            // The body set is saved at a point half the insulated main width along the cursor's Y
            // axis.
            gathered.Cursor.Location = DPoint3d.Zero;
            gathered.SaveBodySet(gathered.Cursor.TranslatePointByDirection(gathered.Cursor.Location, Comp.BMdCursorDirection.YAxis, startData.Width / 2.0), 0);

            Comp.BMechEndData end1Data = new Comp.BMechEndData();
            end1Data.Shape = Comp.BMdEndShape.Oval;

            Comp.BMechEndData end2Data = new Comp.BMechEndData();
            end2Data.Shape = Comp.BMdEndShape.Oval;

            // Creat nozzle
            DPoint3d tempPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            // The cursor is reset before the branch rotation, as in the body code.
            gathered.Cursor.Initialize();
            end2Data.Width = m_branch_Width + (_insulationThickness * 2);
            end2Data.Depth = m_branch_Height + (_insulationThickness * 2);

            if (m_branch_Axis.Equals("MINOR"))
            {
                // The depth-shrink tests below compare the bare branch and main heights, not the
                // insulated ones.
                end1Data.Depth = m_branch_Height + (_insulationThickness * 2);
                gathered.Cursor.Rotate(Comp.BMdCursorDirection.ZAxis, Angle.DegreesToRadians(-m_angle));

                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    tempPoint = DPoint3d.FromXYZ(0.0, m_branch_Length * 0.5, 0.0);
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
                    // The boot base widens by the branch length as in the body, plus the
                    // insulation on both sides.
                    end1Data.Width = m_branch_Width + m_branch_Length + (_insulationThickness * 2);

                    if (Math.Abs(m_branch_Height - m_main_Height) < 0.001)
                    {
                        end1Data.Depth -= smallValue;
                    }
                }
                else
                {
                    if (m_taper_Length > 0)
                    {
                        // The tapered base is widened by the taper on each side, plus the
                        // insulation on both sides.
                        end1Data.Width = m_branch_Width + m_taper_Length * 2 + (_insulationThickness * 2);

                        if (Math.Abs(m_branch_Height - m_main_Height) < 0.001)
                        {
                            end1Data.Depth -= smallValue;
                        }
                    }
                    else
                    {
                        end1Data.Width = m_branch_Width + (_insulationThickness * 2);
                    }

                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
                }

                
            }
            else
            {
                // On the major axis the insulated base grows in depth, and the cursor turns about
                // Y by the positive angle.
                end1Data.Width = m_branch_Width + (_insulationThickness * 2);
                gathered.Cursor.Rotate(Comp.BMdCursorDirection.YAxis, Angle.DegreesToRadians(m_angle));

                if (m_branch_Type.Equals("BOOT_TAP"))
                {
                    tempPoint = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Length * 0.5);
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
                    end1Data.Depth = m_branch_Height + m_branch_Length + (_insulationThickness * 2);
                }
                else
                {
                    // With zero taper this is just the insulated branch height, giving a straight
                    // insulated nozzle.
                    end1Data.Depth = m_branch_Height + m_taper_Length * 2 + (_insulationThickness * 2);
                    gathered.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
                }
            }

            // The insulated nozzle keeps the body's branch length, so its port end lines up with
            // the body's branch port.
            gathered.AddSurface(end1Data, end2Data, tempPoint, Comp.BMdGraphicsType.SurfaceAndEnd, Comp.BMdComponentType.Gussets, m_branch_Length);

            gathered.SaveBodySet(gathered.Cursor.Location, 0);

            elements.Add(gathered.Create());

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, Comp.BMdGraphicsType.Insulation);
            }

            return elements;
        }
        #endregion

        #region Set default property for fitting

        /// <summary>
        /// This method is to check to validity of the user input dimensions for the main and run.
        /// </summary>
        /// <param name="diameterLowLimit">the real low limit for the dimensions of the main and run.</param>
        /// <param name="dPrecision">The value it proposed the precision of the double type value.</param>
        public void Check_Main_Run_Diameter_Validation(double diameterLowLimit, double dPrecision)
        {
            // Validation for main width
            if (m_main_Width < diameterLowLimit)
            {
                // Each correction is written back to the EC property, so the stored value matches
                // what is drawn. The checks run in order, so later ones see values already
                // corrected.
                m_main_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            // Validation for main height
            if (m_main_Height < diameterLowLimit)
            {
                m_main_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            // Validation for run width
            if (m_run_Width < diameterLowLimit)
            {
                m_run_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            // Validation for run height
            if (m_run_Height < diameterLowLimit)
            {
                m_run_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // Validation for reducing running
            if (m_run_Width > m_main_Width)
            {
                // The run may not be larger than the main in either dimension; the tee can only
                // keep or reduce size toward the run.
                m_run_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            if (m_run_Height > m_main_Height)
            {
                m_run_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // Validation for equation : main ovalandity
            if (Math.Abs(m_main_Height - m_main_Width) < dPrecision)
            {
                // An equal width and height would make the section round. The height is pushed one
                // precision below the width: a 12×12 main becomes 12×11.99 with a precision of
                // 0.01.
                m_main_Height = m_main_Width - dPrecision;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            // Validation for equation : run ovalandity
            if (Math.Abs(m_run_Height - m_run_Width) < dPrecision)
            {
                // The same rule applies to the run section after it has been clamped to the main.
                m_run_Height = m_run_Width - dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // Validation for reducing direction
            if (m_main_Width > m_main_Height && m_run_Width < m_run_Height)
            {
                // If the main is wider than it is high, the run must be too. Its height is set
                // just below its width.
                m_run_Height = m_run_Width - dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // Validation for reducing direction
            if (m_main_Width < m_main_Height && m_run_Width > m_run_Height)
            {
                // If the main is higher than it is wide, the run's height is set just above its
                // width so both keep the same orientation.
                m_run_Height = m_run_Width + dPrecision;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }
        }

        /// <summary>
        /// This method is to check to validity of the user input dimensions of the branch.
        /// </summary>
        /// <param name="diameterLowLimit">the real low limit for the dimensions of the branch.</param>
        /// <param name="dPrecision">The value it proposed the precision of the double type value.</param>
        public void Check_Branch_Diameter_Validation(double diameterLowLimit, double dPrecision)
        {
            // Validation for branch height
            if (m_branch_Height < diameterLowLimit)
            {
                // Branch dimensions below the low limit are raised to it and written back.
                m_branch_Height = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_branch_Height);
            }

            // Validation for branch width
            if (m_branch_Width < diameterLowLimit)
            {
                m_branch_Width = diameterLowLimit;
                _bmECObject.SetDoubleValue("BRANCH_WIDTH", m_branch_Width);
            }

            // Validation for branch size against the main
            if (m_branch_Axis.Equals("MINOR"))
            {
                // The branch dimension that lies across the main's direction may not exceed the
                // main's matching dimension: height on the minor axis, width on the major axis.
                if (m_branch_Height > m_main_Height)
                {
                    m_branch_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_branch_Height);
                }
            }
            else
            {
                if (m_branch_Width > m_main_Width)
                {
                    m_branch_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("BRANCH_WIDTH", m_branch_Width);
                }
            }

            // Validation for equation : branch ovalandity
            if (Math.Abs(m_branch_Height - m_branch_Width) < dPrecision)
            {
                // A round branch section is made oval by dropping its height one precision below
                // its width.
                m_branch_Height = m_branch_Width - dPrecision;
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_branch_Height);
            }
        }

        /// <summary>
        /// This method is to check to validity of the user selected branch angle.
        /// </summary>
        /// <param name="angleLowLimit">the real low limit for the angle of the branch.</param>
        /// <param name="angleUpLimit">the real up limit for the angle of the branch.</param>
        public void Check_Branch_Angle_Validation(double angleLowLimit, double angleUpLimit)
        {
            // A boot tap is forced to 90 degrees whatever angle was entered, and the limits below
            // are ignored.
            if (m_branch_Type.Equals("BOOT_TAP"))
            {
                if (Math.Abs(90 - m_angle) > 0)
                {
                    m_angle = 90;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }
            }
            else
            {
                // Validation for branch angle
                if (m_angle < angleLowLimit)
                {
                    // Other tap types are clamped into the inclusive range from the low limit to
                    // the upper limit.
                    m_angle = angleLowLimit;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }

                // Validation for branch angle
                if (m_angle > angleUpLimit)
                {
                    m_angle = angleUpLimit;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }
            }
        }

        /// <summary>
        /// This method determins whether the user's input is acceptable for the fitting's main and branch.
        /// </summary>
        public void setFittingDefaults()
        {
            // The limits come from Branch's static settings; the precision is a converted 0.01.
            double diameterLowLimit = Branch.LowestDimension;
            double angleLowLimit = Branch.LowestAngle;
            double angleUpLimit = Branch.MaximumAngle;
            double lowDiameterForAxis;
            double branchDiameterForAxis;

            double dPrecision = HvacUtil.ConvertValue(0.01);
            // Every value is re-read from the EC object on each call, so earlier corrections are
            // kept only if they were written back.
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_branch_Width = _bmECObject.GetDoubleValue("BRANCH_WIDTH");
            m_branch_Height = _bmECObject.GetDoubleValue("BRANCH_HEIGHT");
            m_tee_Length = _bmECObject.GetDoubleValue("LENGTH");
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_branch_Offset = _bmECObject.GetDoubleValue("BRANCH_OFFSET");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_taper_Length = _bmECObject.GetDoubleValue("TAPER_LENGTH");
            m_branch_Axis = GetPropertyAsString("BRANCH_AXIS", false);
            // An empty axis defaults to MINOR and an empty type to STRAIGHT_TAP, before both are
            // upper-cased.
            if (m_branch_Axis == "")
            {
                m_branch_Axis = "MINOR";
            }

            m_branch_Axis = m_branch_Axis.ToUpper();
            m_branch_Type = GetPropertyAsString("BRANCH_TYPE", false);

            if (m_branch_Type == "")
            {
                m_branch_Type = "STRAIGHT_TAP";
            }

            m_branch_Type = m_branch_Type.ToUpper();

            // "Boot Tap" becomes "BOOT_TAP", matching the underscore forms that every later
            // comparison uses.
            if (m_branch_Type.Contains(" "))
            {
                m_branch_Type = m_branch_Type.Replace(" ", "_");
            }

            // Reset on each call so a reducer from an earlier placement never carries over. Metric
            // placement keeps it at zero unless the spec step sets it.
            m_run_Reducing_Length = 0.0;
            m_branch_Type_Boot = false;

            // Main and run sizes are settled first, because the reducer length below depends on
            // their differences.
            Check_Main_Run_Diameter_Validation(diameterLowLimit, dPrecision);

            string ManufactureName;
            if (imperialFlag)
            {
                ManufactureName = GetPropertyAsString("MANUFACTURER", false);
                if ( ManufactureName == "Lindab")
                {
                    // For the named manufacturer, the larger difference decides: half the width
                    // difference plus 6, or half the height difference plus 6 when the heights
                    // differ. A raw 6 is used here, not a converted value.
                    if (m_main_Width - m_run_Width > m_main_Height - m_run_Height)
                    {
                        m_run_Reducing_Length = (m_main_Width - m_run_Width) * 0.5 + 6.0;
                    }
                    else if (m_main_Height - m_run_Height != 0)
                    {
                        m_run_Reducing_Length = (m_main_Height - m_run_Height) * 0.5 + 6.0;
                    }
                }
                else
                {
                    // Otherwise the reducer starts at half the width difference. If the height
                    // difference exceeds that half, half the height difference is used instead.
                    // For main 20×10 and run 18×4: 1, then 6 > 1, so 3.
                    m_run_Reducing_Length = (m_main_Width - m_run_Width) * 0.5;

                    if (m_main_Height > m_run_Height && m_main_Height - m_run_Height > m_run_Reducing_Length )
                    {
                        m_run_Reducing_Length = (m_main_Height - m_run_Height) * 0.5;
                    }
                }
            }
          
            // A positive reducer shorter than a converted 4 is raised to 4. A zero reducer stays
            // zero.
            if (m_run_Reducing_Length > 0.001 && m_run_Reducing_Length < HvacUtil.ConvertValue(4))
            {
                m_run_Reducing_Length = HvacUtil.ConvertValue(4);
            }

            Check_Branch_Diameter_Validation(diameterLowLimit, dPrecision);

            // These two values are the dimensions lying along the main where the branch joins.
            // They feed the boot, taper and helper limits below.
            if (m_branch_Axis.Equals("MINOR"))
            {
                lowDiameterForAxis = m_main_Width;
                branchDiameterForAxis = m_branch_Width;
            }
            else
            {
                lowDiameterForAxis = m_main_Height;
                branchDiameterForAxis = m_branch_Height;
            }

            // The angle is settled before the boot check, so a boot is already at 90 degrees when
            // its lengths are checked.
            Check_Branch_Angle_Validation(angleLowLimit, angleUpLimit);

            if (m_branch_Type.Equals("BOOT_TAP"))
            {
                m_branch_Type_Boot = true;

                if (Math.Abs(m_taper_Length) > 0.0)
                {
                    m_taper_Length = 0.0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }

                if (m_branch_Axis.Equals("MINOR"))
                {
                    // On the minor axis, a boot that would run past the main end lengthens the tee
                    // to fit plus 0.01. The property gets the value rounded to 2 places, while the
                    // field keeps the unrounded value.
                    if (m_branch_Width + m_branch_Length - lowDiameterForAxis * 0.5 > m_tee_Length)
                    {
                        m_tee_Length = m_branch_Width + m_branch_Length - lowDiameterForAxis * 0.5 + 0.01;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_tee_Length, 2));
                    }

                }
                else
                {
                    // The major-axis test uses >=, and its margin is five precisions instead of
                    // 0.01.
                    if (m_branch_Height + m_branch_Length - lowDiameterForAxis * 0.5 >= m_tee_Length)
                    {
                        m_tee_Length = m_branch_Height + m_branch_Length - lowDiameterForAxis * 0.5 + dPrecision * 5;
                        _bmECObject.SetDoubleValue("LENGTH", System.Math.Round(m_tee_Length, 2));
                    }

                    // When the boot's height plus length exceeds its width while the height is
                    // still below the width, the boot is narrowed. If no positive height would
                    // remain, the tap becomes a straight tap: the property gets the spaced form
                    // and the field the underscore form.
                    if (m_branch_Height + m_branch_Length > m_branch_Width && m_branch_Height < m_branch_Width)
                    {
                        if (m_branch_Width - m_branch_Length - 0.1 <= 0)
                        {
                            m_branch_Type = "Straight Tap";
                            _bmECObject.SetStringValue("BRANCH_TYPE", m_branch_Type);
                            m_branch_Type = "STRAIGHT_TAP";
                        }
                        else
                        {
                            m_branch_Height = m_branch_Width - m_branch_Length - 0.1;
                            _bmECObject.SetDoubleValue("BRANCH_HEIGHT", System.Math.Round(m_branch_Height, 2));
                        }

                    }

                    // This case requires a branch height above the width combined with height plus
                    // length below the width.
                    if (m_branch_Height + m_branch_Length < m_branch_Width && m_branch_Height > m_branch_Width)
                    {
                        m_branch_Height = m_branch_Width - 0.1;
                        _bmECObject.SetDoubleValue("BRANCH_HEIGHT", System.Math.Round(m_branch_Height, 2)); 
                    }

                }
            }
            else if (m_branch_Type.Equals("STRAIGHT_TAP"))
            {
                if (Math.Abs(m_taper_Length) > 0.0)
                {
                    m_taper_Length = 0.0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }
            }
            else if (m_branch_Type.Equals("EXPANDED_BASE_TAP"))
            {
                // A negative taper is set to zero; a zero taper is left as it is.
                if (m_taper_Length < 0)
                {
                    m_taper_Length = 0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", System.Math.Round(m_taper_Length, 2));
                }
                else if (m_taper_Length > 0)
                {
                    // Estimates how wide the tapered base is where it meets the main. The branch
                    // dimension grows by the taper in proportion to the part of the branch beyond
                    // half the main.
                    double oPoint = branchDiameterForAxis + m_taper_Length / m_branch_Length * (m_branch_Length - lowDiameterForAxis * 0.5);
                    // This is the clearance left on each side of the base within the non-reducing
                    // length, less one precision. Example: branch dimension 6, taper 4, length 10,
                    // main 10 gives oPoint 8. With a tee of 12 the clearance is 1.99. With a tee
                    // of 7 it is negative, and the taper is cut to (7−6)/2−0.01 = 0.49.
                    double oDistance = (m_tee_Length - m_run_Reducing_Length - oPoint) * 0.5 - dPrecision;

                    if (oDistance < 0)
                    {
                        m_taper_Length = (m_tee_Length - m_run_Reducing_Length - branchDiameterForAxis) * 0.5 - dPrecision;
                        _bmECObject.SetDoubleValue("TAPER_LENGTH", System.Math.Round(m_taper_Length, 2));
                    }
                }
            }

            // From here on the helper supplies geometric limits and each field is raised or
            // lowered to respect them. Every stored correction is rounded up to 2 places by adding
            // 0.004 before rounding; for example 7.123 becomes 7.13.
            HvacOvalTeeValidation part = new HvacOvalTeeValidation(lowDiameterForAxis, branchDiameterForAxis, m_angle);
            // The minimum branch length is the helper's limit with no insulation plus
            // Branch.LowestLength.
            double distanceLimit = part.CalculateBranchLengthLowLimit(0);
            distanceLimit += Branch.LowestLength;

            if (m_branch_Length < distanceLimit)
            {
                m_branch_Length = System.Math.Round(distanceLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
            }

            // The helper receives the branch length before any taper extension below is added.
            part.BranchLength = m_branch_Length;

            if (m_branch_Type_Boot)
            {
                part.BootLength = m_branch_Length - lowDiameterForAxis * 0.5;
            }
            else
            {
                part.TaperLength = m_taper_Length;
                // Only a tapered tap at an angle from the low limit up to, but not including, the
                // upper limit is extended.
                if (m_angle >= angleLowLimit && m_angle < angleUpLimit && m_taper_Length > 0)
                {
                    // consider the situation that the tap would be larger than the default size if the percentage of the taper length exceeds the main width.
                    double cutPiece = (m_taper_Length / m_branch_Length) * Branch.LowestLength;
                    // cutPiece × tan(90° − angle) equals cutPiece / tan(angle). For a cutPiece of
                    // 0.5 at 45 degrees, the branch grows by 0.5 plus the 0.004 rounding margin.
                    double extLength = cutPiece * Math.Tan(Math.PI * 0.5 - m_angle * Math.PI / 180.0);
                    m_branch_Length += extLength + 0.004;
                    m_branch_Length = System.Math.Round(m_branch_Length, 2);
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
                }
            }

            // The minimum tee length is the helper's limit for the current reducer plus the
            // smallest clear distances at the main and run ends.
            double lengthLimit = part.CalculateLengthLowLimit(m_run_Reducing_Length);
            lengthLimit += Branch.LowestMainDistance + Branch.LowestRunDistance;

            if (m_tee_Length < lengthLimit)
            {
                m_tee_Length = System.Math.Round(lengthLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
            }

            // The helper gets the final tee length before the offset limits are requested.
            part.TeeLength = m_tee_Length;
            distanceLimit = part.CalculateBranchOffsetLowLimit(0);
            distanceLimit += Branch.LowestMainDistance;

            // && binds tighter than ||, so this applies when exactly one of the main and branch is
            // wider than it is high, with the other higher than it is wide. The offset minimum
            // then grows by the helper's flat-to-round distance.
            if (m_main_Width > m_main_Height && m_branch_Width < m_branch_Height || m_main_Width < m_main_Height && m_branch_Width > m_branch_Height)
            {
                distanceLimit += part.CalculateBranchFlatToMainRoundDistance(m_main_Height, m_branch_Width, m_branch_Height, m_angle);
            }

            // An offset below the minimum is raised to it and stored rounded.
            if (m_branch_Offset < distanceLimit)
            {
                m_branch_Offset = System.Math.Round(distanceLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
            }

            // The upper offset limit is the helper's limit less the clear distance required at the
            // run end.
            double distanceUpLimit = part.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length);
            distanceUpLimit -= Branch.LowestRunDistance;

            // When the minimum exceeds the maximum, the tee is lengthened by the gap and rounded
            // up, and the helper is updated. The maximum is then set equal to the minimum rather
            // than recomputed. Example: minimum 8 and maximum 6.5 lengthen the tee by 1.5 and make
            // the maximum 8.
            if (distanceLimit > distanceUpLimit)
            {
                m_tee_Length += distanceLimit - distanceUpLimit;
                m_tee_Length = System.Math.Round(m_tee_Length + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
                part.TeeLength = m_tee_Length;
                distanceUpLimit += distanceLimit - distanceUpLimit;
            }

            // An offset above the maximum is pulled down to it. The 0.004 rounding margin can
            // leave it up to a hundredth above the maximum.
            if (m_branch_Offset > distanceUpLimit)
            {
                m_branch_Offset = System.Math.Round(distanceUpLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
            }

            // The minimum length check is repeated after the offset adjustments, using the same
            // reducer allowance and clear distances as before.
            distanceLimit = part.CalculateLengthLowLimit(m_run_Reducing_Length);
            distanceLimit += Branch.LowestMainDistance + Branch.LowestRunDistance;

            if (m_tee_Length < distanceLimit)
            {
                m_tee_Length = System.Math.Round(distanceLimit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_tee_Length);
            }
            
            // For imperial placement the specification pass runs last. It can overwrite the
            // reducer length, branch length, tee length and offset chosen above, and Setup then
            // uses those values.
            if (imperialFlag)
            {
                GetLindabValues();
            }
        }
        #endregion

    }
}
