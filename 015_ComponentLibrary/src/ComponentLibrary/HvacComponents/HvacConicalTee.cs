/*
 * Builds a round HVAC tee: a straight body from a main port to a run port along the X axis, and a
 * branch that can be conical, leaving the body at an angle. Setup first calls setFittingDefaults,
 * which reads and clamps the dimensions and writes corrected values back to the EC object. It then
 * places the three ports and the placement points from those values. Create3DElements calls Setup
 * and then builds the body and branch surfaces, insulation, end preps and center lines.
 * CreateInsulation and CreateCenterLine read the same fields and ports, so they rely on Setup
 * having run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacConicalTee : HvacComponent
    {
        /// <summary>
        /// The port fields are also stored in _ports, in main, run, branch order; Setup reloads
        /// them from _ports so they follow whatever base.Setup leaves in the list.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort;
        private bool m_initialized;
        /// <summary>
        /// Diameters and lengths are read from the EC object. m_angle and m_cone_Angle are in
        /// degrees. m_cone_Offset is computed by setFittingDefaults: it is how far the branch
        /// radius grows at the end that joins the body.
        /// </summary>
        private double m_main_Diameter;
        private double m_run_Diameter;
        private double m_branch_Diameter;
        private double m_length;
        private double m_angle;
        private double m_branch_Offset;
        private double m_branch_Length;
        private double m_cone_Offset;
        private double m_cone_Angle;

        /// <summary>
        /// Ports are added with IDs 1, 2 and 3 in main, run, branch order, and Setup depends on
        /// that order through indices 0, 1 and 2.
        /// </summary>
        public HvacConicalTee()
        {
            _discipline = (ushort)BMdDiscipline.DT_Hvac;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            branchPort = new RoundGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }

        public override void Setup()
        {
            if (!m_initialized)
                m_initialized = true;

            base.Setup();
            // The main port is always taken from index 0, but run and branch are replaced only
            // when exactly three ports exist; otherwise the earlier instances are kept.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count == 3)
            {
                runPort = _ports[1] as RoundGasPort;
                branchPort = _ports[2] as RoundGasPort;
            }

            // Must come before port placement, because port locations and diameters below use the
            // clamped fields.
            setFittingDefaults();

            if (null != mainPort)
            {
                // The main port sits at the origin facing -X and the run port at (m_length,0,0)
                // facing +X, so the body lies along the X axis.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }
            if (null != runPort)
            {
                runPort.Location = DPoint3d.FromXYZ(m_length, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = m_run_Diameter;
            }
            double angle = m_angle * Math.PI / 180.0;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            BMCursor cursor = new BMCursor();
            // Rotating the default cursor left by the branch angle gives its X column as the
            // branch direction and its Z column as the branch orientation.
            cursor.Rotate(BMdCursorDirection.CD_Left, angle);
            
            DVector3d cx = cursor.Orientation.GetColumn(0);
            DVector3d cz = cursor.Orientation.GetColumn(2);

            cz.NormalizeInPlace();    // Make sure they are unit vectors.
            cx.NormalizeInPlace();

            DPoint3d portLocation = DPoint3d.FromXYZ(0, 0, 0);
            // The branch port is its length projected from the junction on the axis. For example,
            // offset 10, length 8 and angle 90 give about (10,0,-8), while angle 0 gives (18,0,0).
            portLocation.X += m_branch_Offset + m_branch_Length * cos;
            portLocation.Z -= m_branch_Length * sin;
            if (null != branchPort)
            {
                branchPort.Location = portLocation;
                branchPort.Orientation = cz;
                branchPort.Direction = cx;
                branchPort.Diameter = m_branch_Diameter;
            }

            // Clearing first keeps repeated Setup calls from piling up points. Port points are
            // added in main, run, branch order, skipping any null port.
            _placementPoints.Clear();
            if ( null != mainPort )
            {
                PlacementPoint placementPoint = new PlacementPoint(mainPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
            if (null != runPort)
            {
                PlacementPoint placementPoint = new PlacementPoint(runPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
            if (null != branchPort)
            {
                PlacementPoint placementPoint = new PlacementPoint(branchPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
            //branch point
            portLocation = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            // A non-port placement point marks where the branch centerline meets the body axis.
            PlacementPoint placementBranchPoint = new PlacementPoint(portLocation);
            placementBranchPoint.IsPort = false;
            _placementPoints.Add(placementBranchPoint);
        }
        
        /// <summary>
        /// Resets surfaceArea and re-runs Setup, so the geometry always uses freshly clamped
        /// dimensions.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> elements = new List<ElementHolder>();

            this.Setup();

            BMechEndData boundMain = new BMechEndData();
            boundMain.Width = m_main_Diameter;
            boundMain.Depth = boundMain.Width;
            boundMain.Shape = BMdEndShape.ES_Round;

            BMechEndData boundRun = new BMechEndData();
            boundRun.Width = m_run_Diameter;
            boundRun.Depth = boundRun.Width;
            boundRun.Shape = BMdEndShape.ES_Round;

            BMGatheredElement gBase = _app.CreateGatheredElement();
            gBase.isHVAC = true;
            gBase.Cursor.Initialize();
            gBase.Cursor.Location = DPoint3d.Zero;
            // The body is one profile surface that changes from the main diameter to the run
            // diameter over m_length. Depth equals width because the ends are round.
            gBase.AddSurface(boundMain, boundRun, DPoint3d.Zero, BMdGraphicsType.GT_Profile, BMdComponentType.CT_Heavy, m_length);

            gBase.Cursor.Location = DPoint3d.Zero;
            gBase.SaveBodySet(gBase.Cursor.TranslatePointByDirection(gBase.Cursor.Location, BMdCursorDirection.CD_Left, boundMain.Width / 2.0), ShapeBodySetNames.MainSurface);

            BMechEndData boundBranch = new BMechEndData();
            // The branch surface goes from a wide end (branch diameter plus twice m_cone_Offset)
            // to the branch diameter. For example, branch 6 with cone offset 1 runs from 8 to 6,
            // and a zero cone offset gives a plain cylinder.
            boundBranch.Width = m_branch_Diameter + m_cone_Offset * 2;
            boundBranch.Depth = boundBranch.Width;
            boundBranch.Shape = BMdEndShape.ES_Round;

            BMechEndData boundBranch2 = new BMechEndData();
            boundBranch2.Width = m_branch_Diameter;
            boundBranch2.Depth = boundBranch2.Width;
            boundBranch2.Shape = BMdEndShape.ES_Round;

            gBase.Cursor.Initialize();
            // The cursor is re-initialized before rotating so the rotation starts from the default
            // frame rather than the body's. This is the same angle Setup uses, so the surface ends
            // at the branch port.
            gBase.Cursor.Rotate(BMdCursorDirection.CD_Left, Angle.DegreesToRadians(m_angle));
            gBase.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            gBase.AddSurface(boundBranch, boundBranch2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.GT_Profile, BMdComponentType.CT_Heavy, m_branch_Length);
            gBase.SaveBodySet(gBase.Cursor.Location, ShapeBodySetNames.MainSurface);

            // Both surfaces are gathered into one element, and its surface area feeds
            // CalculateOutsideSurfaceArea.
            elements.Add(gBase.Create());

            CalculateOutsideSurfaceArea(gBase.SurfaceArea);

            SetTypeAndSymbology(ref elements, BMdGraphicsType.GT_Profile);

            // Add insulation
            if (_insulationThickness != 0)
            {
                List<ElementHolder> insulationElements = CreateInsulation();
                if (null != insulationElements)
                    elements.AddRange(insulationElements);
            }

            // Add end preps
            elements.AddRange(CreateHvacEndPreps());

            // Create Center Line
            elements.AddRange(CreateCenterLine());

            return elements;
        }

        /// <summary>
        /// Repeats the body and branch geometry with each diameter grown by twice the insulation
        /// thickness; for example, main 10 with thickness 1 becomes 12. The cone offset is added on
        /// top of the insulated branch diameter.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            BMechEndData boundMain = new BMechEndData();
            boundMain.Width = m_main_Diameter + _insulationThickness * 2;
            boundMain.Depth = boundMain.Width;
            boundMain.Shape = BMdEndShape.ES_Round;

            BMechEndData boundRun = new BMechEndData();
            boundRun.Width = m_run_Diameter + _insulationThickness * 2;
            boundRun.Depth = boundRun.Width;
            boundRun.Shape = BMdEndShape.ES_Round;

            {
                BMGatheredElement gBase = _app.CreateGatheredElement();
                gBase.Cursor.Initialize();
                gBase.Cursor.Location = DPoint3d.Zero;
                gBase.AddSurface(boundMain, boundRun, DPoint3d.Zero, BMdGraphicsType.GT_Profile, BMdComponentType.CT_Heavy, m_length);

                gBase.Cursor.Location = DPoint3d.Zero;
                gBase.SaveBodySet(gBase.Cursor.TranslatePointByDirection(gBase.Cursor.Location, BMdCursorDirection.CD_Left, boundMain.Width / 2.0), ShapeBodySetNames.MainSurface);

                BMechEndData boundBranch = new BMechEndData();
                boundBranch.Width = m_branch_Diameter + _insulationThickness * 2 + m_cone_Offset * 2;
                boundBranch.Depth = boundBranch.Width;
                boundBranch.Shape = BMdEndShape.ES_Round;

                BMechEndData boundBranch2 = new BMechEndData();
                boundBranch2.Width = m_branch_Diameter + _insulationThickness * 2;
                boundBranch2.Depth = boundBranch2.Width;
                boundBranch2.Shape = BMdEndShape.ES_Round;

                gBase.Cursor.Initialize();
                gBase.Cursor.Rotate(BMdCursorDirection.CD_Left, Angle.DegreesToRadians(m_angle));
                gBase.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
                gBase.AddSurface(boundBranch, boundBranch2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.GT_Profile, BMdComponentType.CT_Heavy, m_branch_Length);
                gBase.SaveBodySet(gBase.Cursor.Location, ShapeBodySetNames.MainSurface);

                elements.Add(gBase.Create());
            }
            if (null != elements)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.GT_Insulation);
            }
            return elements;
        }

        /// <summary>
        /// Draws two lines: main port to run port, and the junction to the branch port. The ports
        /// are used without null checks, so all three must be present.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            elements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            DPoint3d branchLocation = DPoint3d.FromXYZ(m_branch_Offset, 0, 0);
            // A negative branch offset moves the start point onto the Z axis at offset times
            // tan(angle); for example, offset -2 at 45 degrees gives (0,0,-2).
            if (m_branch_Offset < 0)
            {
                double factor = Math.Tan(m_angle * Math.PI / 180.0);
                branchLocation = DPoint3d.FromXYZ(0, 0, m_branch_Offset * factor);
            }
            elements.Add(_app.CreateLineElement(branchLocation,
                branchPort.Location));
            if (null != elements)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.GT_Line);
            }
            return elements;
        }

        /// <summary>
        /// Reads the EC properties and clamps them in a fixed order, writing back each corrected
        /// value. Later checks use values already clamped, so reordering the steps changes the
        /// results. Limits come from Branch.LowestDimension, LowestAngle, MaximumAngle,
        /// LowestMainDistance, LowestRunDistance and LowestLength.
        /// </summary>
        public void setFittingDefaults()
        {
            double lowestDimension = Branch.LowestDimension;
            double mainRadius = 1;
            double distance = 0;
            double maxBranchOffset = 0;
            double minBranchOffset = 0;
            double zOffset = 0;
            double offset = 0;
            double zLength = 0;
            // OD holds the insulation thickness, so the clearances below allow for insulation on
            // both sides of the branch.
            double OD = _insulationThickness;
            m_cone_Offset = 0;

            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            m_length = _bmECObject.GetDoubleValue("LENGTH");
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_branch_Offset = _bmECObject.GetDoubleValue("BRANCH_OFFSET");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_cone_Angle = _bmECObject.GetDoubleValue("CONE_ANGLE");


            // Make sure that the main diameter is never below the LowestDimension.
            if (m_main_Diameter < lowestDimension)
            {
                m_main_Diameter = lowestDimension;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // Make sure that the run diameter is never below the LowestDimension.
            if (m_run_Diameter < lowestDimension)
            {
                m_run_Diameter = lowestDimension;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // Holds the mean of the main and run diameters, for example 10 and 8 give 9. It is
            // used only in the branch-length minimum.
            mainRadius = (m_main_Diameter + m_run_Diameter) * 0.5;

            // Below the minimum, the branch becomes the minimum. Above main, it becomes main.
            // Otherwise (above run only) it becomes run; for example, main 10, run 8, branch 9
            // gives 8.
            if (m_branch_Diameter < lowestDimension ||
                m_branch_Diameter > m_run_Diameter ||
                m_branch_Diameter > m_main_Diameter)
            {
                if (m_branch_Diameter < lowestDimension)
                    m_branch_Diameter = lowestDimension;
                else if (m_branch_Diameter > m_main_Diameter)
                    m_branch_Diameter = m_main_Diameter;
                else
                    m_branch_Diameter = m_run_Diameter;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // Check angle lower and upper limit
            if (m_angle < Branch.LowestAngle)
            {
                m_angle = Branch.LowestAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }
            if (m_angle > Branch.MaximumAngle)
            {
                m_angle = Branch.MaximumAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }
            // cos(90 - angle) equals sin(angle): 1 at 90 degrees, where tan(90 - angle) is 0. The
            // 0.01 clearance in distance applies only when the angle is below 90.
            double cos90mAngle = Math.Cos(Angle.DegreesToRadians(90 - m_angle));
            double tan90mAngle = Math.Tan(Angle.DegreesToRadians(90 - m_angle));
            if (cos90mAngle < 1)
                distance = 0.01;

            // Check lower limit of branch port location on main
            double minLength = (m_branch_Diameter + OD * 2) / cos90mAngle
                            + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < minLength)
            {
                // Adds 0.004 and then rounds to two decimals.
                m_length = Math.Round(minLength + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            // Check lower end-to-end measurement
            zLength = ((m_branch_Diameter * 0.5) + OD) * tan90mAngle + ((mainRadius * 0.5 + OD) / cos90mAngle) + Branch.LowestLength;
            if (m_branch_Length < zLength)
            {
                m_branch_Length = Math.Round(zLength + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
            }

            // Check lower limit of main to branch port centerline
            minBranchOffset = m_branch_Diameter * 0.5 / cos90mAngle - m_main_Diameter * 0.5 * tan90mAngle + Branch.LowestMainDistance;
            if (m_branch_Offset < minBranchOffset)
            {
                m_branch_Offset = Math.Round(minBranchOffset + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
            }

            // Check upper limit of main to branch port centerline
            maxBranchOffset = m_length - m_branch_Diameter * 0.5 / cos90mAngle - m_run_Diameter * 0.5 * tan90mAngle - Branch.LowestRunDistance;
            if (m_branch_Offset > maxBranchOffset)
            {
                m_branch_Offset = Math.Round(maxBranchOffset - 0.001, 2);

                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);            
            }

            // Calculate the maximum allowable cone offset
            zOffset = m_main_Diameter - ((m_main_Diameter - m_run_Diameter) / m_length) * (m_branch_Offset) - m_branch_Diameter;
            zOffset *= 0.5;

            // Check cone angle upper limit
            if (m_cone_Angle > 45)
            {
                m_cone_Angle = 45;
                _bmECObject.SetDoubleValue("CONE_ANGLE", m_cone_Angle);
            }

            if (m_cone_Angle > 0.001)
            {
                double angle = Angle.DegreesToRadians(m_cone_Angle * 0.5);
                // The cone offset is branch length times tan(half cone angle); for example, length
                // 8 at 45 degrees gives about 3.31.
                m_cone_Offset = m_branch_Length * Math.Tan(angle);
            }

            // When the offset is too large, it is reduced (never below 0) and the cone angle is
            // recomputed as twice atan(offset / length), with tiny angles snapped to 0. Continuing
            // the example, 3.31 falls to 1.49, giving about 21.1 degrees.
            if (m_cone_Offset > zOffset)
            {
                m_cone_Offset = zOffset - distance;
                if (m_cone_Offset < 0)
                    m_cone_Offset = 0;
                m_cone_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone_Offset, m_branch_Length)) * 2;
                if (m_cone_Angle < 0.0001)
                    m_cone_Angle = 0;
                _bmECObject.SetDoubleValue("CONE_ANGLE", m_cone_Angle);
            }

            // Check cone angle to make sure its not overlapping an adjacent branch
            offset = m_branch_Offset - minBranchOffset;
            if (m_cone_Offset > offset)
            {
                m_cone_Offset = offset - distance;
                if (m_cone_Offset < 0)
                    m_cone_Offset = 0;
                m_cone_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone_Offset, m_branch_Length)) * 2;
                if (m_cone_Angle < 0.0001)
                    m_cone_Angle = 0;
                _bmECObject.SetDoubleValue("CONE_ANGLE", m_cone_Angle);
            }

            // Applies the same limit against the slack up to the maximum offset.
            offset = maxBranchOffset - m_branch_Offset;
            if (m_cone_Offset > offset)
            {
                m_cone_Offset = offset - distance;
                if (m_cone_Offset < 0)
                    m_cone_Offset = 0;
                m_cone_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone_Offset, m_branch_Length)) * 2;
                if (m_cone_Angle < 0.0001)
                    m_cone_Angle = 0;
                _bmECObject.SetDoubleValue("CONE_ANGLE", m_cone_Angle);
            }

            // Check depth upper limit
            offset = (m_main_Diameter - m_branch_Diameter) * 0.5;
            if (m_cone_Offset > offset)
            {
                m_cone_Offset = offset;
                if (m_cone_Offset < 0)
                    m_cone_Offset = 0;
                m_cone_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone_Offset, m_branch_Length)) * 2;
                if (m_cone_Angle < 0.0001)
                    m_cone_Angle = 0;
                _bmECObject.SetDoubleValue("CONE_ANGLE", m_cone_Angle);
            }

            // Check lower limit of branch port location on main again because of cone
            minLength = (m_branch_Diameter + m_cone_Offset * 2 + OD * 2) / cos90mAngle;
            if (m_length < minLength)
            {
                m_length = minLength + distance;
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            // Check lower limit of main to branch port centerline again because of cone
            minBranchOffset = (m_branch_Diameter * 0.5 + m_cone_Offset) / cos90mAngle
                - m_main_Diameter * 0.5 * tan90mAngle;
            if (m_branch_Offset < minBranchOffset)
            {
                m_branch_Offset = minBranchOffset + distance;
                // Below 89 degrees, an extra shift is added when the insulated half-width
                // projected by 1/cos(angle) is larger than the main radius.
                if (m_angle < 89)
                {
                    minBranchOffset = (m_branch_Diameter * 0.5 + m_cone_Offset * 0.5) / Math.Cos(Angle.DegreesToRadians(m_angle)) - m_main_Diameter * 0.5;
                    if (minBranchOffset > 0)
                        m_branch_Offset += minBranchOffset * tan90mAngle + distance;
                }
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
            }

            // Check upper limit of main to branch port centerline
            maxBranchOffset = m_length - (m_branch_Diameter * 0.5 + m_cone_Offset * 0.5) / cos90mAngle
                - m_run_Diameter * 0.5 * tan90mAngle;
            if (m_branch_Offset > maxBranchOffset)
            {
                m_branch_Offset = maxBranchOffset - distance;
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
            }
        }
    }
}
