/*
 * Builds a round duct cross fitting: a straight main/run section along X with two branches that
 * leave at angles on opposite sides. For angles between 0 and 180 degrees, branch 1 lies on the −Z
 * side and branch 2 on the +Z side. Create3DElements drives the work by calling Setup, which calls
 * setFittingDefaults to load the EC properties into the m_ fields, clamp them and write corrected
 * values back, and then places the four ports and the placement points from those fields. The same
 * fields then feed the body, insulation and centerline builders, so every drawing reflects the
 * most recent Setup. A double-wall recalculation at the end of setFittingDefaults can overwrite
 * lengths and offsets for certain spec names and device codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Represents a cross fitting which can be used for splitting a main into two parallel branches
    /// in Mechanical model
    /// </summary>
    public class RoundCross : HvacComponent
    {
        private bool m_initialized = false;
        private double m_branch1_Angle = 0;
        private double m_branch1_Diameter = 0;
        private double m_branch1_Length = 0;
        private double m_branch1_Offset = 0;
        private double m_branch2_Angle = 0;
        private double m_branch2_Diameter = 0;
        private double m_branch2_Length = 0;
        private double m_branch2_Offset = 0;
        /// <summary>
        /// Overall length of the main-to-run section along X. The run port is placed at (m_length,
        /// 0, 0), and the body and its optional reducing part are extruded over this length.
        /// </summary>
        private double m_length = 0;
        private double m_main_Diameter = 0;
        private double m_run_Diameter = 0;
        /// <summary>
        /// Extra radius at the base of a straight branch: the base profile is the branch diameter
        /// plus twice this value. It is forced to zero for the BOOT_TAP and STRAIGHT_TAP types.
        /// </summary>
        private double m_taper1_Length = 0;
        private double m_taper2_Length = 0;
        /// <summary>
        /// Derived in setFittingDefaults and never read from the EC instance. It is the length of
        /// the main-to-run transition: the diameter difference with a floor, or zero when main and
        /// run match within 0.001.
        /// </summary>
        private double m_reducing_Length = 0;
        /// <summary>
        /// True when BRANCH_TYPE normalizes to BOOT_TAP. It switches the branches to square boot
        /// profiles and passes BootLength instead of TaperLength to the validation helper.
        /// </summary>
        private bool m_branch_Type_Boot = false;
        /// <summary>
        /// These references are reassigned in Setup from _ports after base.Setup, so afterwards
        /// they point at whatever objects the base list holds rather than the ones built in the
        /// constructor.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort1;
        protected RoundGasPort branchPort2;

        /// <summary>
        /// Creates a new instance. Ports are created automatically.
        /// </summary>
        public RoundCross()
            : base()
        {
            _discipline = (ushort)BMdDiscipline.HvacMech;
            // four port for two parallel branches
            mainPort = new RoundGasPort();
            // IDs 1 to 4, together with the Add order below, must match indexes 0 to 3, which
            // Setup reads back as main, run, branch 1 and branch 2. Changing one without the other
            // attaches the wrong geometry to a port.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPort1 = new RoundGasPort();
            branchPort1.ID = 3;
            branchPort1.Name = "BRANCH1_PORT";

            branchPort2 = new RoundGasPort();
            branchPort2.ID = 4;
            branchPort2.Name = "BRANCH2_PORT";

            // The insertion order is significant: Setup assumes index 0 is the main port, 1 the
            // run, 2 branch 1 and 3 branch 2.
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort1);
            _ports.Add(branchPort2);
        }

        /// <summary>
        /// Read input data from EC instance pointed to by the caching object. Create predefined ports
        /// for the component.
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // base.Setup may rebuild _ports, which is why the port fields are refreshed
            // immediately after it.
            base.Setup();

            // force using hardcoded ports
            mainPort = _ports[0] as RoundGasPort;
            // When the list doesn't hold exactly four entries, only mainPort is refreshed and the
            // other three keep their previous objects. An `as` cast leaves a field null if the
            // entry isn't a RoundGasPort, and each null port is skipped below.
            if (_ports.Count == 4)
            {
                runPort = _ports[1] as RoundGasPort;
                branchPort1 = _ports[2] as RoundGasPort;
                branchPort2 = _ports[3] as RoundGasPort;
            }

            // This must run before any port is placed. It loads and clamps every m_ field used
            // below and writes corrected values back to the EC instance.
            setFittingDefaults();

            // assign the properties to ports

            if (mainPort != null)
            {
                // The main port sits at the origin facing −X, so the fitting's local origin is its
                // inlet. +Z serves as the orientation vector for both main and run.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }

            // run
            if (runPort != null)
            {
                // The run port sits at the far end of the main axis facing +X, sized to the
                // clamped run diameter.
                runPort.Location = DPoint3d.FromXYZ(m_length, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = m_run_Diameter;
            }
            // branch1
            ////////////////////////////////////////////////////////////////////////
            double angle_Branch = m_branch1_Angle * Math.PI / 180;
            // This converts degrees to radians for branch 1. The port lands at x = offset +
            // length·cos a, z = −length·sin a. Example: angle 90, offset 10, length 20 give cos 0
            // and sin 1, so the port is at (10, 0, −20).
            double cosa = Math.Cos(angle_Branch);
            double sina = Math.Sin(angle_Branch);
            BMCursor le_Cursor1 = new BMCursor();
            // A fresh cursor rotated about its right axis by the branch angle supplies the port
            // frame: column 0 becomes the flow direction and column 2 the orientation. Both are
            // normalized before being assigned to the port.
            le_Cursor1.Rotate(BMdCursorDirection.Right, angle_Branch);
            DVector3d le_Direction = le_Cursor1.Orientation.GetColumn(0);
            DVector3d le_Orientation = le_Cursor1.Orientation.GetColumn(2);
            le_Orientation.NormalizeInPlace();
            le_Direction.NormalizeInPlace();

            DPoint3d le_Location = DPoint3d.FromXYZ(0, 0, 0);
            le_Location.X = le_Location.X + m_branch1_Offset + m_branch1_Length * cosa;
            le_Location.Z = le_Location.Z - m_branch1_Length * sina;
            if (branchPort1 != null)
            {
                branchPort1.Location = le_Location;
                branchPort1.Orientation = le_Orientation;
                branchPort1.Direction = le_Direction;
                branchPort1.Diameter = m_branch1_Diameter;
            }
            ///////////////////////////////////////////////////////////////////////
            // branch2
            ///////////////////////////////////////////////////////////////////////
            angle_Branch = m_branch2_Angle * Math.PI / 180;
            // Branch 2 mirrors branch 1 across the XY plane: z is +length·sin a, and the cursor
            // turns by the negative angle. Example: angle 60, offset 8, length 10 give x = 8 + 5 =
            // 13 and z ≈ 8.66.
            cosa = Math.Cos(angle_Branch);
            sina = Math.Sin(angle_Branch);
            le_Location = DPoint3d.FromXYZ(0, 0, 0);
            le_Location.X = le_Location.X + m_branch2_Offset + m_branch2_Length * cosa;
            le_Location.Z = le_Location.Z + m_branch2_Length * sina;

            // A new cursor is created so that branch 1's rotation doesn't carry into branch 2's
            // frame.
            le_Cursor1 = new BMCursor();
            le_Cursor1.Rotate(BMdCursorDirection.Right, -angle_Branch);
            le_Direction = le_Cursor1.Orientation.GetColumn(0);
            le_Orientation = le_Cursor1.Orientation.GetColumn(2);
            le_Orientation.NormalizeInPlace();
            le_Direction.NormalizeInPlace();

            if (branchPort2 != null)
            {
                branchPort2.Location = le_Location;
                branchPort2.Orientation = le_Orientation;
                branchPort2.Direction = le_Direction;
                branchPort2.Diameter = m_branch2_Diameter;
            }
            // The list is cleared first because Create3DElements calls Setup on every build, and
            // points would otherwise pile up.
            _placementPoints.Clear();
            if (mainPort != null)
            {
                // Port placement points are added in main, run, branch 1, branch 2 order, skipping
                // any null port, so later indexes shift down when a port is missing.
                PlacementPoint mainPoint = new PlacementPoint(mainPort);
                mainPoint.IsPort = true;
                _placementPoints.Add(mainPoint);
            }
            if (runPort != null)
            {
                PlacementPoint runPoint = new PlacementPoint(runPort);
                runPoint.IsPort = true;
                _placementPoints.Add(runPoint);
            }
            if (branchPort1 != null)
            {
                PlacementPoint branch1Point = new PlacementPoint(branchPort1);
                branch1Point.IsPort = true;
                _placementPoints.Add(branch1Point);
            }
            if (branchPort2 != null)
            {
                PlacementPoint branch2Point = new PlacementPoint(branchPort2);
                branch2Point.IsPort = true;
                _placementPoints.Add(branch2Point);
            }

            // we have to define two more abstract placement points (like in teedwye also) at the center of the branches:
            // for aligning branches outside of the main
            le_Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
            // These two extra points lie on the main axis at each branch's offset, where that
            // branch meets the main. IsPort false marks them as alignment points with no
            // connection.
            PlacementPoint branch1Loc = new PlacementPoint(le_Location);
            branch1Loc.IsPort = false;
            _placementPoints.Add(branch1Loc);

            le_Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
            PlacementPoint branch2Loc = new PlacementPoint(le_Location);
            branch2Loc.IsPort = false;
            _placementPoints.Add(branch2Loc);
        }

        /// <summary>
        /// This function does the following:
        /// 1) Sets up the component data.
        /// 2) Calls methods to create the component geometry and the insulation geometry.
        /// 3) Calls a method to create centerline to illustrate the component.
        /// </summary>
        /// <returns>Returns the component geometry, the insulation geometry, and the centerline.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The area is reset before the body is built. CalculateOutsideSurfaceArea below then
            // adds this body's area; the insulation adds nothing to it.
            surfaceArea = 0.0;
            List<ElementHolder> eleHolder = new List<ElementHolder>();
            // Setup runs at the start of every call, so all m_ fields and port locations used
            // below reflect the current EC values after clamping and any double-wall
            // recalculation.
            Setup();
            // Set properties of the main.
            BMechEndData _itemData = new BMechEndData();
            // Width equals Depth because both main profiles are round. Example: main 12 gives a 12
            // × 12 round end.
            _itemData.Width = m_main_Diameter;
            _itemData.Depth = _itemData.Width;
            _itemData.Shape = BMdEndShape.Round;
            // Set properties of the run.
            BMechEndData _itemData_Run = new BMechEndData();
            _itemData_Run.Width = m_run_Diameter;
            _itemData_Run.Depth = _itemData_Run.Width;
            _itemData_Run.Shape = BMdEndShape.Round;

            // Create main.
            BMGatheredElement bodySet = _app.CreateGatheredElement();
            bodySet.isHVAC = true;
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Location = DPoint3d.Zero;

            // If both run and main are different dimensions, create reducing part.
            if (m_reducing_Length > 0.001)
            {
                DPoint3d locationReducing = DPoint3d.FromXYZ(m_length - m_reducing_Length, 0, 0);
                bodySet.Cursor.Location = locationReducing;
                bodySet.AddSurface(_itemData, _itemData_Run, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.None, m_reducing_Length);

                // The cursor is reset so the straight main starts again at the origin.
                bodySet.Cursor.Initialize();
                bodySet.Cursor.Location = DPoint3d.Zero;
            }
            // The straight section uses the main profile at both ends, so the run diameter appears
            // only through the reducing part. With no reducing part it spans the full m_length.
            bodySet.AddSurface(_itemData, _itemData, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.None, m_length - m_reducing_Length);
            bodySet.Cursor.Location = DPoint3d.Zero;
            // The main body set is saved at a point half the main width along the cursor's right
            // direction from the origin.
            bodySet.SaveBodySet(bodySet.Cursor.TranslatePointByDirection(bodySet.Cursor.Location, BMdCursorDirection.Right, _itemData.Width / 2), 0);

            // Set the properties of a branch.
            // The branch is rotated to the specified angle.
            // start of first Branch clock direction
            BMechEndData BranchData1 = new BMechEndData();
            BMechEndData ConnectingData1 = new BMechEndData();
            DPoint3d vtRelativeLoc1 = DPoint3d.FromXYZ(0, 0, 0);
            // The cursor is reinitialized before each branch so rotations don't accumulate. Branch
            // 1 turns by +angle and branch 2 by −angle, matching the port frames built in Setup.
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(m_branch1_Angle));
            if (m_branch_Type_Boot)
            {
                // Boot: a square profile branch-diameter wide and diameter-plus-length deep,
                // shifted half a length along Z and started half a length before the offset.
                // Example: diameter 6, length 10, offset 15 give a 6 × 16 profile with the cursor
                // at x = 10.
                BranchData1.Width = m_branch1_Diameter;
                BranchData1.Depth = m_branch1_Diameter + m_branch1_Length;
                BranchData1.Shape = BMdEndShape.Square;
                vtRelativeLoc1 = DPoint3d.FromXYZ(0, 0, m_branch1_Length * 0.5);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_branch1_Length * 0.5, 0, 0);
            }
            else // straight Tap
            {
                // Straight tap: the round base is widened by twice the taper length, so a taper of
                // 1 on a 6 branch gives an 8 base. With tapers zeroed for STRAIGHT_TAP, the base
                // equals the branch diameter.
                BranchData1.Width = m_branch1_Diameter + m_taper1_Length * 2;
                BranchData1.Depth = BranchData1.Width;
                BranchData1.Shape = BMdEndShape.Round;
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
            }

            // The far end of each branch is round at the branch diameter, matching the size given
            // to its port in Setup.
            ConnectingData1.Width = m_branch1_Diameter;
            ConnectingData1.Depth = ConnectingData1.Width;
            ConnectingData1.Shape = BMdEndShape.Round;
            bodySet.AddSurface(BranchData1, ConnectingData1, vtRelativeLoc1, BMdGraphicsType.Main, BMdComponentType.None, m_branch1_Length);
            // Each branch is saved as its own body set at the cursor location set just above.
            bodySet.SaveBodySet(bodySet.Cursor.Location, 0);

            // start of Branch counterclock direction
            BMechEndData BranchData2 = BranchData1;
            BMechEndData ConnectingData2 = ConnectingData1;
            DPoint3d vtRelativeLoc2 = DPoint3d.FromXYZ(0, 0, 0);
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(-m_branch2_Angle));
            if (m_branch_Type_Boot)
            {
                BranchData2.Width = m_branch2_Diameter;
                BranchData2.Depth = m_branch2_Diameter + m_branch2_Length;
                BranchData2.Shape = BMdEndShape.Square;
                // The relative shift is −length/2 in Z, the mirror of branch 1's +length/2.
                vtRelativeLoc2 = DPoint3d.FromXYZ(0, 0, -m_branch2_Length * 0.5);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_branch2_Length * 0.5, 0, 0);
            }
            else // straight Tee
            {
                BranchData2.Width = m_branch2_Diameter + m_taper2_Length * 2;
                BranchData2.Depth = BranchData2.Width;
                BranchData2.Shape = BMdEndShape.Round;
                vtRelativeLoc2 = DPoint3d.FromXYZ(0, 0, 0);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
            }
            ConnectingData2.Width = m_branch2_Diameter;
            ConnectingData2.Depth = ConnectingData2.Width;
            bodySet.AddSurface(BranchData2, ConnectingData2, vtRelativeLoc2, BMdGraphicsType.Main, BMdComponentType.None, m_branch2_Length);
            bodySet.SaveBodySet(bodySet.Cursor.Location, 0);

            // Create merges the gathered main and branch surfaces into one element. Its surface
            // area then feeds the component's outside area.
            eleHolder.Add(bodySet.Create());
            CalculateOutsideSurfaceArea(bodySet.SurfaceArea);

            SetTypeAndSymbology(ref eleHolder, BMdGraphicsType.Main);

            // Construct insulation and add to component if necessary
            if ((this._insulationThickness != 0.0) && CheckInsulationThickness())                
            {
                List<ElementHolder> ItemInsulation = CreateInsulation();
                if (ItemInsulation != null)
                    eleHolder.AddRange(ItemInsulation);
            }
            // End preps and the centerline are appended last. CreateCenterLine reads the port
            // locations placed by the Setup call at the top of this method.
            eleHolder.AddRange(CreateHvacEndPreps());
            eleHolder.AddRange(CreateCenterLine());
            return eleHolder;
        }

        /// <summary>
        /// Constructs the insulation geoemtry.
        /// </summary>
        /// <returns>Thereturned list will be used internally by Create3DElements.</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> eleHolder = new List<ElementHolder>();
            // Set properties of the main.
            BMechEndData _itemData = new BMechEndData();
            // This follows the same construction as the body in Create3DElements, with every
            // profile width grown by twice the insulation thickness. Lengths, offsets and angles
            // are unchanged, so the insulation wraps the body without extending it. Example: main
            // 12 and thickness 1 give a 14 profile.
            _itemData.Width = m_main_Diameter + _insulationThickness * 2;
            _itemData.Depth = _itemData.Width;
            _itemData.Shape = BMdEndShape.Round;
            // Set the properties of the other end of the main.
            BMechEndData _itemData_Run = new BMechEndData();
            _itemData_Run.Width = m_run_Diameter + _insulationThickness * 2;
            _itemData_Run.Depth = _itemData_Run.Width;
            _itemData_Run.Shape = BMdEndShape.Round;

            // Create main.
            BMGatheredElement bodySet = _app.CreateGatheredElement();
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Location = DPoint3d.Zero;

            // If both run and main are different dimensions, create reducing part.
            if (m_reducing_Length > 0.001)
            {
                DPoint3d locationReducing = DPoint3d.FromXYZ(m_length - m_reducing_Length, 0, 0);
                bodySet.Cursor.Location = locationReducing;
                // The reducing part runs from the insulated main profile to the insulated run
                // profile over the same span as the body's reducing part.
                bodySet.AddSurface(_itemData, _itemData_Run, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.None, m_reducing_Length);

                bodySet.Cursor.Initialize();
                bodySet.Cursor.Location = DPoint3d.Zero;
            }
            bodySet.AddSurface(_itemData, _itemData, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.None, m_length - m_reducing_Length);
            bodySet.Cursor.Location = DPoint3d.Zero;
            bodySet.SaveBodySet(bodySet.Cursor.TranslatePointByDirection(bodySet.Cursor.Location, BMdCursorDirection.Right, _itemData.Width / 2), 0);

            // Set the properties of a branch.
            // The branch is rotated to the specified angle.

            // start of first Branch clock direction
            BMechEndData BranchData1 = new BMechEndData();
            BMechEndData ConnectingData1 = new BMechEndData();
            DPoint3d vtRelativeLoc = DPoint3d.FromXYZ(0, 0, 0);
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(m_branch1_Angle));
            if (m_branch_Type_Boot)
            {
                BranchData1.Width = m_branch1_Diameter + _insulationThickness * 2;
                // The boot's depth also grows by twice the thickness: diameter 6, length 10,
                // thickness 1 give an 8 × 18 square profile.
                BranchData1.Depth = m_branch1_Diameter + m_branch1_Length + _insulationThickness * 2;
                BranchData1.Shape = BMdEndShape.Square;
                vtRelativeLoc = DPoint3d.FromXYZ(0, 0, m_branch1_Length * 0.5);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset - m_branch1_Length * 0.5, 0, 0);
            }
            else // straight Tap
            {
                // The straight-tap base adds the taper allowance and the insulation allowance
                // together, for example 6 + 2·1 + 2·1 = 10.
                BranchData1.Width = m_branch1_Diameter + m_taper1_Length * 2 + _insulationThickness * 2;
                BranchData1.Depth = BranchData1.Width;
                BranchData1.Shape = BMdEndShape.Round;
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
            }

            ConnectingData1.Width = m_branch1_Diameter + _insulationThickness * 2;
            ConnectingData1.Depth = ConnectingData1.Width;
            ConnectingData1.Shape = BMdEndShape.Round;
            bodySet.AddSurface(BranchData1, ConnectingData1, vtRelativeLoc, BMdGraphicsType.Main, BMdComponentType.None, m_branch1_Length);
            bodySet.SaveBodySet(bodySet.Cursor.Location, 0);

            // start of Branch counterclock direction
            BMechEndData BranchData2 = BranchData1;
            BMechEndData ConnectingData2 = ConnectingData1;
            // One vtRelativeLoc is shared by both branches here, so it is reset before branch 2 is
            // built.
            vtRelativeLoc = DPoint3d.FromXYZ(0, 0, 0);
            bodySet.Cursor.Initialize();
            bodySet.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(-m_branch2_Angle));
            if (m_branch_Type_Boot)
            {
                BranchData2.Width = m_branch2_Diameter + _insulationThickness * 2;
                BranchData2.Depth = m_branch2_Diameter + m_branch2_Length + _insulationThickness * 2;
                BranchData2.Shape = BMdEndShape.Square;
                vtRelativeLoc = DPoint3d.FromXYZ(0, 0, -m_branch2_Length * 0.5);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset - m_branch2_Length * 0.5, 0, 0);
            }
            else // straight Tee
            {
                BranchData2.Width = m_branch2_Diameter + m_taper2_Length * 2 + _insulationThickness * 2;
                BranchData2.Depth = BranchData2.Width;
                BranchData2.Shape = BMdEndShape.Round;
                vtRelativeLoc = DPoint3d.FromXYZ(0, 0, 0);
                bodySet.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
            }
            ConnectingData2.Width = m_branch2_Diameter + _insulationThickness * 2;
            ConnectingData2.Depth = ConnectingData2.Width;
            bodySet.AddSurface(BranchData2, ConnectingData2, vtRelativeLoc, BMdGraphicsType.Main, BMdComponentType.None, m_branch2_Length);
            bodySet.SaveBodySet(bodySet.Cursor.Location, 0);

            // The result is tagged with insulation symbology; Create3DElements appends it only
            // when it is non-null.
            eleHolder.Add(bodySet.Create());

            if (eleHolder != null)
                SetTypeAndSymbology(ref eleHolder, BMdGraphicsType.Insulation);

            return eleHolder;
        }

        /// <summary>
        /// Constructs the centerline geometry.
        /// </summary>
        /// <returns>Thereturned list will be used internally by Create3DElements.</returns>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> eleHolder = new List<ElementHolder>();
            // The main centerline runs straight from the main port to the run port. The port
            // fields are used without null checks, so this relies on Setup having assigned them.
            eleHolder.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            // Each branch line starts where the branch axis meets the main, by default at (offset,
            // 0, 0).
            DPoint3d vtOffsetLoc = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);

            // Headers is overlapping
            if (m_branch1_Offset < 0)
            {
                double lfTrueOffset = Math.Tan((m_branch1_Angle * Math.PI / 180)); // Convert angle to radians, then get tan of it.
                vtOffsetLoc = DPoint3d.FromXYZ(0, 0, m_branch1_Offset * lfTrueOffset);
            }

            eleHolder.Add(_app.CreateLineElement(vtOffsetLoc, branchPort1.Location));

            if (m_branch2_Offset < 0)
            {
                // Branch 2 uses the opposite sign, so offset −2 and angle 45 give (0, 0, 2).
                double lfTrueOffset = Math.Tan((m_branch2_Angle * Math.PI / 180)); // Convert angle to radians, then get tan of it.
                vtOffsetLoc = DPoint3d.FromXYZ(0, 0, -m_branch2_Offset * lfTrueOffset);
            }
            else
                vtOffsetLoc = DPoint3d.FromXYZ(m_branch2_Offset, 0, 0);
            eleHolder.Add(_app.CreateLineElement(vtOffsetLoc, branchPort2.Location));

            if (eleHolder != null)
                SetTypeAndSymbology(ref eleHolder, BMdGraphicsType.CenterLine);

            return eleHolder;
        }

        // Checks insulation thickness. If it is bad, it remove the insulation.
        public bool CheckInsulationThickness()
        {
            // Returns false at the first dimension that leaves no room for insulation; zero
            // thickness always passes. Each check passes the validation helper an allowance
            // enlarged by one or two thicknesses, so a fitting valid without insulation can fail
            // here.
            if (_insulationThickness != 0)
            {
                // Main properties
                double MainDia = m_main_Diameter;
                double lfInsThickness = _insulationThickness;

                // Branch 1 properties
                HvacRoundTeeValidation validation = new HvacRoundTeeValidation(MainDia, m_branch1_Diameter, m_branch1_Angle);
                double LowestLimitBranch1Length = validation.CalculateBranchLengthLowLimit(lfInsThickness);
                // A branch no longer than the insulated lower limit rejects the insulation.
                // Equality also fails, because the test is <=.
                if (m_branch1_Length <= LowestLimitBranch1Length)
                    return false;


                validation.BranchLength = m_branch1_Length;
                // for Boot Tap
                if (m_branch_Type_Boot)
                {
                    // Boot length is the branch length minus half the main diameter; straight taps
                    // pass the taper length instead.
                    validation.BootLength = m_branch1_Length - MainDia * 0.5;
                }
                else    // for Straight Tap
                {
                    validation.TaperLength = m_taper1_Length;
                }
                // The tee-length floor receives the reducing length plus two thicknesses, unlike
                // the single thickness used for the branch-length and offset limits.
                double MinLengthforBranch1 = validation.CalculateLengthLowLimit(m_reducing_Length + lfInsThickness * 2);
                if (m_length <= MinLengthforBranch1)
                    return false;

                // Offset limits are computed only after TeeLength is set to the current main
                // length.
                validation.TeeLength = m_length;
                double MinOffset1Length = validation.CalculateBranchOffsetLowLimit(lfInsThickness);
                if (m_branch1_Offset <= MinOffset1Length)
                    return false;

                // The offset must lie strictly inside the window from the lower to the upper
                // limit; touching either bound fails.
                double MaxOffset1Length = validation.CalculateBranchOffsetUpperLimit(m_reducing_Length + lfInsThickness);
                if (m_branch1_Offset >= MaxOffset1Length)
                    return false;

                // Branch 2 properties
                validation.BranchDia = m_branch2_Diameter;
                validation.BranchAngle = m_branch2_Angle;
                LowestLimitBranch1Length = validation.CalculateBranchLengthLowLimit(lfInsThickness);
                if (m_branch2_Length <= LowestLimitBranch1Length)
                    return false;

                validation.BranchLength = m_branch2_Length;
                // for Boot Tap
                if (m_branch_Type_Boot)
                {
                    validation.BootLength = m_branch2_Length - MainDia * 0.5;
                }
                else    // for Straight Tap
                {
                    validation.TaperLength = m_taper2_Length;
                }
                MinLengthforBranch1 = validation.CalculateLengthLowLimit(m_reducing_Length + lfInsThickness * 2);
                if (m_length <= MinLengthforBranch1)
                    return false;

                validation.TeeLength = m_length;
                MinOffset1Length = validation.CalculateBranchOffsetLowLimit(lfInsThickness);

                if (m_branch2_Offset <= MinOffset1Length)
                    return false;

                MaxOffset1Length = validation.CalculateBranchOffsetUpperLimit(m_reducing_Length + lfInsThickness);

                if (m_branch2_Offset >= MaxOffset1Length)
                    return false;

            }
            return true;
        }

		/// <summary>
		/// Reports whether the current spec name, lowercased, contains both tested substrings. As a
		/// side effect, on a match where COMPONENT_TYPE lacks "double" in any letter case,
		/// COMPONENT_TYPE is rewritten to DOUBLEWALL_ONE on the EC instance.
		/// </summary>
		private bool checkContructionConfiguration()
        {
            bool bCATTDoubleWall = false;
            BMECApi le_api = BMECApi.Instance;
            string speciName = le_api.CurrentSpecName;
            if (speciName.ToLower().Contains("lindab") && speciName.ToLower().Contains("doublewall"))
            {
                bCATTDoubleWall = true;
                string strType = this.GetPropertyAsString("COMPONENT_TYPE", false);
                if (!strType.ToLower().Contains("double"))
                    this._bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
            }
            return bCATTDoubleWall;
        }

        /// <summary>
        /// Recomputes branch lengths, branch offsets and the main length from diameters plus
        /// insulation for specific DEVICE_TYPE_CODE families. It overwrites what setFittingDefaults
        /// produced and writes the five results back. It does nothing without insulation or when
        /// the spec check fails.
        /// </summary>
        private void DoubleWallLindabCalculations()
        {
            //检查是否双层林达的专用存在设置和钢板的外壳是否存在
            if (this._insulationThickness != 0)
            {
                if (checkContructionConfiguration())
                {
                    string stderr = "";
                    // Codes are matched by substring in the order below, and the first hit wins. A
                    // code containing more than one of these substrings takes the earlier branch.
                    stderr = GetPropertyAsString("DEVICE_TYPE_CODE", false);
                    if (stderr.Contains("XBI") || stderr.Contains("XBUI"))
                    {
                        // 计算出来管子的直径
                        double BRANCH1_DIAMETER = m_branch1_Diameter + _insulationThickness * 2;
                        double BRANCH2_DIAMETER = m_branch2_Diameter + _insulationThickness * 2;
                        // Writing c(n) for HvacUtil.ConvertValue(n), the clearance defaults to
                        // c(4). It becomes c(7) for insulated diameters c(9) to c(14), c(10) for
                        // c(16) to c(26), c(13) for c(28) to c(46) and c(16) for c(48) to c(62).
                        // Values between bands, such as c(15), keep the default.
                        double insulationBranch1Diff = HvacUtil.ConvertValue(4);
                        double insulationBranch2Diff = HvacUtil.ConvertValue(4);
                        if (BRANCH1_DIAMETER >= HvacUtil.ConvertValue(9) && BRANCH1_DIAMETER <= HvacUtil.ConvertValue(14))
                            insulationBranch1Diff = HvacUtil.ConvertValue(7);
                        else if (BRANCH1_DIAMETER >= HvacUtil.ConvertValue(16)
                              && BRANCH1_DIAMETER <= HvacUtil.ConvertValue(26))
                            insulationBranch1Diff = HvacUtil.ConvertValue(10);
                        else if (BRANCH1_DIAMETER >= HvacUtil.ConvertValue(28)
                            && BRANCH1_DIAMETER <= HvacUtil.ConvertValue(46))
                            insulationBranch1Diff = HvacUtil.ConvertValue(13);
                        else if (BRANCH1_DIAMETER >= HvacUtil.ConvertValue(48)
                            && BRANCH1_DIAMETER <= HvacUtil.ConvertValue(62))
                            insulationBranch1Diff = HvacUtil.ConvertValue(16);
                        if (BRANCH2_DIAMETER >= HvacUtil.ConvertValue(9) && BRANCH2_DIAMETER <= HvacUtil.ConvertValue(14))
                            insulationBranch2Diff = HvacUtil.ConvertValue(7);
                        else if (BRANCH2_DIAMETER >= HvacUtil.ConvertValue(16) && BRANCH2_DIAMETER <= HvacUtil.ConvertValue(26))
                            insulationBranch2Diff = HvacUtil.ConvertValue(10);
                        else if (BRANCH2_DIAMETER >= HvacUtil.ConvertValue(28) && BRANCH2_DIAMETER <= HvacUtil.ConvertValue(46))
                            insulationBranch2Diff = HvacUtil.ConvertValue(13);
                        else if (BRANCH2_DIAMETER >= HvacUtil.ConvertValue(48) && BRANCH2_DIAMETER <= HvacUtil.ConvertValue(62))
                            insulationBranch2Diff = HvacUtil.ConvertValue(16);
                        // Branch length is half the insulated main diameter plus the clearance.
                        // Offset is half the insulated branch diameter plus the clearance plus
                        // c(2). Example: insulated main 22 and insulated branch 14 give length 11
                        // + clearance and offset 7 + clearance + c(2).
                        m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + insulationBranch1Diff;
                        m_branch1_Offset = BRANCH1_DIAMETER / 2 + insulationBranch1Diff + HvacUtil.ConvertValue(2);
                        m_branch2_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + insulationBranch2Diff;
                        m_branch2_Offset = BRANCH2_DIAMETER / 2 + insulationBranch2Diff + HvacUtil.ConvertValue(2);
                        // The main length comes from the larger insulated branch diameter plus
                        // that branch's own clearance; a tie picks branch 2. Then c(4) is added.
                        m_length = (BRANCH1_DIAMETER > BRANCH2_DIAMETER) ? (BRANCH1_DIAMETER + insulationBranch1Diff) : (BRANCH2_DIAMETER + insulationBranch2Diff);
                        //添加主管的厚度的1/2， CR#498476
                        m_length = m_length + HvacUtil.ConvertValue(4);
                    }
                    else if (stderr.Contains("XBRI") || stderr.Contains("XBRUI"))
                    {
                        // 计算出来管子的直径
                        double BRANCH1_DIAMETER1 = m_branch1_Diameter + this._insulationThickness * 2;
                        // The same band rules as the previous family apply here, followed by a
                        // run-size allowance.
                        double BRANCH2_DIAMETER1 = m_branch2_Diameter + this._insulationThickness*2;
                        double insulationBranch1Diff1 = HvacUtil.ConvertValue(4);
                        double insulationBranch2Diff1 = HvacUtil.ConvertValue(4);
                        if (BRANCH1_DIAMETER1 >= HvacUtil.ConvertValue(9) && BRANCH1_DIAMETER1 <= HvacUtil.ConvertValue(14))
                            insulationBranch1Diff1 = HvacUtil.ConvertValue(7);
                        else if (BRANCH1_DIAMETER1 >= HvacUtil.ConvertValue(16)
                              && BRANCH1_DIAMETER1 <= HvacUtil.ConvertValue(26))
                            insulationBranch1Diff1 = HvacUtil.ConvertValue(10);
                        else if (BRANCH1_DIAMETER1 >= HvacUtil.ConvertValue(28)
                            && BRANCH1_DIAMETER1 <= HvacUtil.ConvertValue(46))
                            insulationBranch1Diff1 = HvacUtil.ConvertValue(13);
                        else if (BRANCH1_DIAMETER1 >= HvacUtil.ConvertValue(48)
                            && BRANCH1_DIAMETER1 <= HvacUtil.ConvertValue(62))
                            insulationBranch1Diff1 = HvacUtil.ConvertValue(16);
                        if (BRANCH2_DIAMETER1 >= HvacUtil.ConvertValue(9) && BRANCH2_DIAMETER1 <= HvacUtil.ConvertValue(14))
                            insulationBranch2Diff1 = HvacUtil.ConvertValue(7);
                        else if (BRANCH2_DIAMETER1 >= HvacUtil.ConvertValue(16)
                            && BRANCH2_DIAMETER1 <= HvacUtil.ConvertValue(26))
                            insulationBranch2Diff1 = HvacUtil.ConvertValue(10);
                        else if (BRANCH2_DIAMETER1 >= HvacUtil.ConvertValue(28)
                            && BRANCH2_DIAMETER1 <= HvacUtil.ConvertValue(46))
                            insulationBranch2Diff1 = HvacUtil.ConvertValue(13);
                        else if (BRANCH2_DIAMETER1 >= HvacUtil.ConvertValue(48)
                            && BRANCH2_DIAMETER1 <= HvacUtil.ConvertValue(62))
                            insulationBranch2Diff1 = HvacUtil.ConvertValue(16);

                        m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + insulationBranch1Diff1;
                        m_branch1_Offset = BRANCH1_DIAMETER1 / 2 + insulationBranch1Diff1 + HvacUtil.ConvertValue(2);
                        m_branch2_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + insulationBranch2Diff1;
                        m_branch2_Offset = BRANCH2_DIAMETER1 / 2 + insulationBranch2Diff1 + HvacUtil.ConvertValue(2);
                        m_length = (BRANCH1_DIAMETER1 > BRANCH2_DIAMETER1) ? (BRANCH1_DIAMETER1 + insulationBranch1Diff1) : (BRANCH2_DIAMETER1 + insulationBranch2Diff1);
                        //添加主管的厚度的1/2， CR#498476
                        m_length += HvacUtil.ConvertValue(4);
                        //增加主管和侧管的大小的比较 CR485861
                        if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) > 0.01)
                        {
                            if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) < HvacUtil.ConvertValue(4))
                            {
                                m_length += HvacUtil.ConvertValue(4);
                            }
                            else
                            {
                                m_length += Math.Abs(this.m_main_Diameter - this.m_run_Diameter);
                            }
                        }
					}
					else if (stderr.Contains("XCCI") || stderr.Contains("XCCUI"))
					{
						// Both branches share one length: half the insulated main diameter plus
						// c(6). Each offset is half of the insulated branch diameter plus c(8).
						m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + HvacUtil.ConvertValue(3 * 2);
						m_branch2_Length = m_branch1_Length;
						m_branch1_Offset = (m_branch1_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2)) / 2;
						m_branch2_Offset = (m_branch2_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2)) / 2;
						// The larger branch is chosen on diameters without insulation; two
						// thicknesses and c(8) are then added to give the main length.
						m_length = (this.m_branch1_Diameter > this.m_branch2_Diameter) ? m_branch1_Diameter : m_branch2_Diameter;
						m_length += this._insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2);
					}
					else if (stderr.Contains("XCCRI") || stderr.Contains("XCCRUI"))
					{
						m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + HvacUtil.ConvertValue(3 * 2);
						m_branch2_Length = m_branch1_Length;
						m_branch1_Offset = (m_branch1_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2)) / 2;
						m_branch2_Offset = (m_branch2_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2)) / 2;
						m_length = (this.m_branch1_Diameter > this.m_branch2_Diameter) ? m_branch1_Diameter : m_branch2_Diameter;
						m_length += this._insulationThickness * 2 + HvacUtil.ConvertValue(4 * 2);
						//在十字管中需要添加侧管的宽度 CR485861
						if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) > 0.01)
						{
							if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) < HvacUtil.ConvertValue(4))
							{
								m_length += HvacUtil.ConvertValue(4);
							}
							else
							{
								m_length += Math.Abs(this.m_main_Diameter - this.m_run_Diameter);
							}
						}
					}
					else if (stderr.Contains("XCPI") || stderr.Contains("XCPUI"))
					{
						// The same pattern with smaller allowances: branch length is half the
						// insulated main plus c(1), and both the main length and the offsets use
						// c(6).
						m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + HvacUtil.ConvertValue(1);
						m_branch2_Length = m_branch1_Length;
						m_length = (this.m_branch1_Diameter > this.m_branch2_Diameter) ? m_branch1_Diameter : m_branch2_Diameter;
						m_length += this._insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2);
						m_branch1_Offset = (m_branch1_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2)) / 2;
						m_branch2_Offset = (m_branch2_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2)) / 2;
					}
					else if (stderr.Contains("XCPRI") || stderr.Contains("XCPRUI"))
					{
						m_branch1_Length = (this.m_main_Diameter + _insulationThickness * 2) / 2 + HvacUtil.ConvertValue(1);
						m_branch2_Length = m_branch1_Length;
						m_branch1_Offset = (m_branch1_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2)) / 2;
						m_branch2_Offset = (m_branch2_Diameter + _insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2)) / 2;
						m_length = (this.m_branch1_Diameter > this.m_branch2_Diameter) ? m_branch1_Diameter : m_branch2_Diameter;
						m_length += this._insulationThickness * 2 + HvacUtil.ConvertValue(3 * 2);
						//在十字管中需要添加侧管的宽度 CR485861
						if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) > 0.01)
						{
							if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) < HvacUtil.ConvertValue(4))
							{
								m_length += HvacUtil.ConvertValue(4);
							}
							else
							{
								m_length += Math.Abs(this.m_main_Diameter - this.m_run_Diameter);
							}
						}
					}
					else if (stderr.Contains("XVI") || stderr.Contains("XVUI"))
					{
						// Angle-dependent sizing, with d and D the insulated branch and main
						// diameters and a the branch angle. Branch length = 2.5 + d/(2·tan a) +
						// D/(2·sin a). At a = 90 degrees tan a is very large and sin a is 1, so
						// the length is about 2.5 + D/2.
						double branch1_RADIAN = m_branch1_Angle * Math.PI / 180.0;
						double branch2_RADIAN = m_branch2_Angle * Math.PI / 180.0;
						m_branch1_Length = (Math.Tan(branch1_RADIAN) * 2.5 + (this.m_branch1_Diameter + this._insulationThickness * 2) / 2) 
							/ Math.Tan(branch1_RADIAN) + (this.m_main_Diameter + this._insulationThickness * 2) / 2 / Math.Sin(branch1_RADIAN);
						// Adding 0.0004999 before rounding to three decimals rounds up anything
						// past a thousandth: 2.1231 becomes 2.124, while 2.123 stays 2.123.
						m_branch1_Length = Math.Round(m_branch1_Length + 0.0004999, 3);
						m_branch2_Length = (Math.Tan(branch2_RADIAN) * 2.5 + (this.m_branch2_Diameter + this._insulationThickness * 2) / 2) 
							/ Math.Tan(branch2_RADIAN) + (this.m_main_Diameter + this._insulationThickness * 2) / 2 / Math.Sin(branch2_RADIAN);
						m_branch2_Length = Math.Round(m_branch2_Length + 0.0004999, 3);
						// With W = d/sin a + c(4), the offset reduces to W/2 − D/(2·tan a). At 90
						// degrees that is (d + c(4))/2.
						m_branch1_Offset = (this.m_branch1_Diameter + this._insulationThickness * 2) * ( 1 / Math.Sin(branch1_RADIAN)) + HvacUtil.ConvertValue(4) 
							- ((this.m_main_Diameter + this._insulationThickness * 2) / 2 / Math.Tan(branch1_RADIAN) 
							+ ((this.m_branch1_Diameter + this._insulationThickness * 2) * (1 / Math.Sin(branch1_RADIAN)) + HvacUtil.ConvertValue(4)) / 2);
						m_branch1_Offset = Math.Round(m_branch1_Offset + 0.0004999, 3);
						this.m_branch2_Offset = (this.m_branch2_Diameter + this._insulationThickness * 2) * ( 1 / Math.Sin(branch2_RADIAN)) + HvacUtil.ConvertValue(4)
							- ((this.m_main_Diameter + this._insulationThickness * 2) / 2 / Math.Tan(branch2_RADIAN) 
							+ ((this.m_branch2_Diameter + this._insulationThickness * 2) * ( 1 / Math.Sin(branch2_RADIAN)) + HvacUtil.ConvertValue(4)) / 2);
						this.m_branch2_Offset = Math.Round(m_branch2_Offset + 0.0004999, 3);
						// The main length is W for whichever branch came out longer; equal lengths
						// pick branch 2.
						if (m_branch1_Length > m_branch2_Length)
						{
							m_length = (m_branch1_Diameter + this._insulationThickness * 2) * (1 / Math.Sin(branch1_RADIAN)) + HvacUtil.ConvertValue(4);
						}
						else
						{
							m_length = (m_branch2_Diameter + this._insulationThickness * 2) * (1 / Math.Sin(branch2_RADIAN)) + HvacUtil.ConvertValue(4);
						}
						m_length = Math.Round(m_length + 0.0004999, 3);
					}
					else if (stderr.Contains("XVRI") || stderr.Contains("XVRUI"))
					{
						double branch1_RADIAN1 = m_branch1_Angle * Math.PI / 180.0;
						double branch2_RADIAN1 = m_branch2_Angle * Math.PI / 180.0;
						// The same angle formulas as the previous family. Here the run-size
						// allowance is added to the main length before the final three-decimal
						// rounding.
						m_branch1_Length = (Math.Tan(branch1_RADIAN1) * 2.5 + (this.m_branch1_Diameter+this._insulationThickness*2) / 2) 
							/ Math.Tan(branch1_RADIAN1) + (this.m_main_Diameter+this._insulationThickness*2) / 2 / Math.Sin(branch1_RADIAN1);
						m_branch1_Length = Math.Round(m_branch1_Length + 0.0004999, 3);
						m_branch2_Length = (Math.Tan(branch2_RADIAN1) * 2.5 + (this.m_branch2_Diameter+this._insulationThickness*2) / 2) 
							/ Math.Tan(branch2_RADIAN1) + (this.m_main_Diameter+this._insulationThickness*2) / 2 / Math.Sin(branch2_RADIAN1);
						m_branch2_Length = Math.Round(m_branch2_Length + 0.0004999, 3);
						m_branch1_Offset = (this.m_branch1_Diameter+this._insulationThickness*2) * ( 1 / Math.Sin(branch1_RADIAN1)) + HvacUtil.ConvertValue(4) 
							- ((this.m_main_Diameter+this._insulationThickness*2) / 2 / Math.Tan(branch1_RADIAN1) 
							+ ((this.m_branch1_Diameter+this._insulationThickness*2) * (1 / Math.Sin(branch1_RADIAN1)) + HvacUtil.ConvertValue(4)) / 2);
						m_branch1_Offset = Math.Round(m_branch1_Offset + 0.0004999, 3);
						m_branch2_Offset = (this.m_branch2_Diameter+this._insulationThickness*2) * (1 / Math.Sin(branch2_RADIAN1)) + HvacUtil.ConvertValue(4) 
							- ((this.m_main_Diameter+this._insulationThickness*2) / 2 / Math.Tan(branch2_RADIAN1) 
							+ ((this.m_branch2_Diameter+this._insulationThickness*2) * (1 / Math.Sin(branch2_RADIAN1)) + HvacUtil.ConvertValue(4)) / 2);
						m_branch2_Offset = Math.Round(m_branch2_Offset + 0.0004999, 3);
						if (m_branch1_Length > m_branch2_Length)
						{
							m_length = (m_branch1_Diameter + this._insulationThickness*2) * ( 1 / Math.Sin(branch1_RADIAN1)) + HvacUtil.ConvertValue(4);
						}
						else
						{
							m_length = (m_branch2_Diameter + this._insulationThickness*2) * (1 / Math.Sin(branch2_RADIAN1)) + HvacUtil.ConvertValue(4);
						}
						//增加侧管的大小的比较 CR485861
						if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) > 0.01)
						{
							if(Math.Abs(this.m_main_Diameter - this.m_run_Diameter) < HvacUtil.ConvertValue(4))
							{
								m_length += HvacUtil.ConvertValue(4);
							}
							else
							{
								m_length += Math.Abs(this.m_main_Diameter - this.m_run_Diameter);
							}
						}
						m_length = Math.Round(m_length + 0.0004999, 3);
                    }
                    // These values are written back whenever the spec check matched, even when no
                    // device code matched. In that case the values are those already held in the
                    // fields.
                    _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
                    _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                    _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
                    _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
                }
            }
        }


        /// <summary>
        /// Loads every dimension from the EC instance, clamps each against the Branch limits and
        /// the other dimensions, and writes each corrected value back so the stored properties
        /// match what is drawn. The clamps run in sequence, and later ones use earlier results; for
        /// example, the taper limit uses the already-capped branch diameter.
        /// </summary>
        public void setFittingDefaults()
        {
            double le_lowestLimit = Branch.LowestDimension;
            double le_lowestAngle = Branch.LowestAngle;
            double le_maxmumAngle = Branch.MaximumAngle;
            //增加侧管和管的大小的判断条件
            double BeyondBranchToMainAndRun = HvacUtil.ConvertValue(4);

            this.m_main_Diameter = this._bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.m_run_Diameter = this._bmECObject.GetDoubleValue("RUN_DIAMETER");
            this.m_length = _bmECObject.GetDoubleValue("LENGTH");
            this.m_branch1_Angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            this.m_branch1_Diameter = _bmECObject.GetDoubleValue("BRANCH1_DIAMETER");
            this.m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            this.m_branch1_Offset = _bmECObject.GetDoubleValue("BRANCH1_OFFSET");
            this.m_taper1_Length = _bmECObject.GetDoubleValue("TAPER_LENGTH1");
            this.m_branch2_Angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            this.m_branch2_Diameter = _bmECObject.GetDoubleValue("BRANCH2_DIAMETER");
            this.m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
            this.m_branch2_Offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
            this.m_taper2_Length = _bmECObject.GetDoubleValue("TAPER_LENGTH2");
            // read branch type from property
            this.m_branch_Type_Boot = false;
            // The branch type is normalized: empty becomes STRAIGHT_TAP, then the text is
            // uppercased and spaces become underscores, so "Boot Tap" matches BOOT_TAP.
            string tmpString = GetPropertyAsString("BRANCH_TYPE", false);
            if (tmpString == "")
                tmpString = "STRAIGHT_TAP";
            tmpString = tmpString.ToUpper();
            if (tmpString.Contains(" "))
                tmpString = tmpString.Replace(" ", "_");

            // Each diameter is first raised to Branch.LowestDimension. The cap of run and branch
            // diameters at the main diameter comes afterwards.
            if (this.m_main_Diameter < le_lowestLimit)
            {
                this.m_main_Diameter = le_lowestLimit;
                this._bmECObject.SetDoubleValue("MAIN_DIAMETER", this.m_main_Diameter);
            }
			if (this.m_run_Diameter < le_lowestLimit)
			{
				this.m_run_Diameter = le_lowestLimit;
				this._bmECObject.SetDoubleValue("RUN_DIAMETER", this.m_run_Diameter);
			}
            if (this.m_branch1_Diameter < le_lowestLimit)
            {
                this.m_branch1_Diameter = le_lowestLimit;
                this._bmECObject.SetDoubleValue("BRANCH1_DIAMETER", this.m_branch1_Diameter);
            }
            if (this.m_branch2_Diameter < le_lowestLimit)
            {
                this.m_branch2_Diameter = le_lowestLimit;
                this._bmECObject.SetDoubleValue("BRANCH2_DIAMETER", this.m_branch2_Diameter);
            }

            // Run may not exceed main, so the reducing part only ever narrows from main to run.
            if (this.m_run_Diameter > this.m_main_Diameter)
            {
                this.m_run_Diameter = this.m_main_Diameter;
                this._bmECObject.SetDoubleValue("RUN_DIAMETER", this.m_run_Diameter);
            }


            // handle fitting type: Boot Tap or Straight Tap
            if (tmpString == "BOOT_TAP")
            {
                m_branch_Type_Boot = true;

                // clear taper lengths
                if (m_taper1_Length > 0)
                {
                    this.m_taper1_Length = 0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH1", this.m_taper1_Length);
                }
                if (m_taper2_Length > 0)
                {
                    this.m_taper2_Length = 0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH2", this.m_taper2_Length);
                }
                // Only a lower bound is applied here. The general angle clamp further down, which
                // runs only when MANUFACTURER is empty, can still change it.
                if (m_branch1_Angle < 90)
                {
                    this.m_branch1_Angle = 90;
                    this._bmECObject.SetDoubleValue("BRANCH1_ANGLE", this.m_branch1_Angle);
                }
                if (m_branch2_Angle < 90)
                {
                    this.m_branch2_Angle = 90;
                    this._bmECObject.SetDoubleValue("BRANCH2_ANGLE", this.m_branch2_Angle);
                }
            }
            else if (tmpString == "STRAIGHT_TAP")
            {
                if (m_taper1_Length > 0)
                {
                    this.m_taper1_Length = 0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH1", this.m_taper1_Length);
                }
                if (m_taper2_Length > 0)
                {
                    this.m_taper2_Length = 0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH2", this.m_taper2_Length);
                }
            }

            // The reducing length is the main-run difference, floored at c(4) when nonzero, and
            // zero when the diameters match within 0.001. Example: main 12 and run 10 give 2,
            // which is raised to c(4) if c(4) is larger.
            if (Math.Abs(m_main_Diameter - m_run_Diameter) > 0.001)
            {
                m_reducing_Length = Math.Abs(m_main_Diameter - m_run_Diameter);
                if (m_reducing_Length > 0.001 && m_reducing_Length < BeyondBranchToMainAndRun)
                    m_reducing_Length = BeyondBranchToMainAndRun;
            }
            else
                m_reducing_Length = 0;

            // Everything from here to the brace just before the double-wall call runs only when
            // MANUFACTURER is empty. With a manufacturer set, the branch-diameter caps, taper
            // limits, angle range and length and offset limits below are all skipped.
            string tsrType = GetPropertyAsString("MANUFACTURER", false);
            if (tsrType == "")
            {

            if (m_branch1_Diameter > m_main_Diameter)
            {
                m_branch1_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", this.m_branch1_Diameter);
            }

            if (m_taper1_Length < 0)
            {
                m_taper1_Length = 0;
                _bmECObject.SetDoubleValue("TAPER_LENGTH1", this.m_taper1_Length);
            }

            // The taper is capped so the widened base fits the main. Example: main 12, branch 8,
            // taper 3 give 14 > 12, so the taper becomes (12 − 8)/2 = 2.
            if (m_branch1_Diameter + m_taper1_Length * 2 > m_main_Diameter)
            {
                m_taper1_Length = (m_main_Diameter - m_branch1_Diameter) * 0.5;
                _bmECObject.SetDoubleValue("TAPER_LENGTH1", this.m_taper1_Length);
            }

            // The angle is clamped into the range from Branch.LowestAngle to Branch.MaximumAngle,
            // snapping to whichever bound was crossed.
            if (m_branch1_Angle < le_lowestAngle || m_branch1_Angle > le_maxmumAngle)
            {
                if (m_branch1_Angle < le_lowestAngle)
                    this.m_branch1_Angle = le_lowestAngle;
                else
                    this.m_branch1_Angle = le_maxmumAngle;
                this._bmECObject.SetDoubleValue("BRANCH1_ANGLE", this.m_branch1_Angle);
            }

            if (m_branch2_Diameter > m_main_Diameter)
            {
                m_branch2_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", this.m_branch2_Diameter);
            }

            if (m_taper2_Length < 0)
            {
                m_taper2_Length = 0;
                _bmECObject.SetDoubleValue("TAPER_LENGTH2", this.m_taper2_Length);
            }

            if (m_branch2_Diameter + m_taper2_Length * 2 > m_main_Diameter)
            {
                m_taper2_Length = (m_main_Diameter - m_branch2_Diameter) * 0.5;
                this._bmECObject.SetDoubleValue("TAPER_LENGTH2", this.m_taper2_Length);
            }

            if (m_branch2_Angle < le_lowestAngle || m_branch2_Angle > le_maxmumAngle)
            {
                if (m_branch2_Angle < le_lowestAngle)
                    this.m_branch2_Angle = le_lowestAngle;
                else
                    this.m_branch2_Angle = le_maxmumAngle;
                this._bmECObject.SetDoubleValue("BRANCH2_ANGLE", this.m_branch2_Angle);
            }

            // for Branch 1 =================================================
            // compute limits and assign the properties to ports
            HvacRoundTeeValidation m_validation = new HvacRoundTeeValidation(this.m_main_Diameter, this.m_branch1_Diameter, this.m_branch1_Angle);
            double lowestBranchLength = m_validation.CalculateBranchLengthLowLimit(0);
            lowestBranchLength = lowestBranchLength + Branch.LowestLength;
            // A length below the limit plus Branch.LowestLength is raised to it. The 0.004 nudge
            // before rounding to two decimals keeps the result at or above the limit for most
            // values: 5.123 becomes 5.127 and then 5.13.
            if (m_branch1_Length < lowestBranchLength)
            {
                m_branch1_Length = Math.Round(lowestBranchLength + 0.004, 2);
                this._bmECObject.SetDoubleValue("BRANCH1_LENGTH", this.m_branch1_Length);
            }
            m_validation.BranchLength = m_branch1_Length;
            // for Boot Tap
            if (m_branch_Type_Boot)
            {
                m_validation.BootLength = m_branch1_Length - this.m_main_Diameter * 0.5;
            }
            else    // for Straight Tap
            {
                m_validation.TaperLength = m_taper1_Length;
            }

            // now check the lower limit of Tee length
            double lowestTeeLength = m_validation.CalculateLengthLowLimit(this.m_reducing_Length);
            lowestTeeLength = lowestTeeLength + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowestTeeLength)
            {
                m_length = Math.Round(lowestTeeLength + 0.004, 2);
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);

            }
            m_validation.TeeLength = m_length;

            // check branch1 offset limit
            double lowerOffset = m_validation.CalculateBranchOffsetLowLimit(0);
            // The lower offset bound keeps at least Branch.LowestMainDistance from the main end;
            // the upper bound subtracts Branch.LowestRunDistance from the run side.
            lowerOffset = lowerOffset + Branch.LowestMainDistance;
            if (m_branch1_Offset < lowerOffset)
            {
                m_branch1_Offset = Math.Round(lowerOffset + 0.004, 2);
                this._bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
            }
            double upperOffset = m_validation.CalculateBranchOffsetUpperLimit(this.m_reducing_Length) - Branch.LowestRunDistance;
            // When the offset window is empty, the main is lengthened by the gap and the upper
            // bound is raised to meet the lower one. Example: lower 8 and upper 6 add 2 to
            // m_length and make the upper bound 8. TeeLength is refreshed so later limits see the
            // new length.
            if (lowerOffset > upperOffset)
            {
                m_length += (lowerOffset - upperOffset);
                m_length = Math.Round(m_length + 0.004, 2);
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);
                m_validation.TeeLength = m_length;
                upperOffset += (lowerOffset - upperOffset);
            }
            if (m_branch1_Offset > upperOffset)
            {
                m_branch1_Offset = Math.Round(upperOffset + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", this.m_branch1_Offset);
            }

            // for Branch 2 =========================================
            m_validation.BranchAngle = m_branch2_Angle;
            m_validation.BranchDia = m_branch2_Diameter;

            lowestBranchLength = m_validation.CalculateBranchLengthLowLimit(0);
            lowestBranchLength = lowestBranchLength + Branch.LowestLength;

            if (m_branch2_Length < lowestBranchLength)
            {
                m_branch2_Length = Math.Round(lowestBranchLength + 0.004, 2);
                this._bmECObject.SetDoubleValue("BRANCH2_LENGTH", this.m_branch2_Length);
            }

            m_validation.BranchLength = m_branch2_Length;
            // for Boot Tap
            if (m_branch_Type_Boot)
            {
                m_validation.BootLength = m_branch2_Length - this.m_main_Diameter * 0.5;
            }
            else    // for Straight Tap
            {
                m_validation.TaperLength = m_taper2_Length;
            }

            // now check the lower limit of Tee length
            lowestTeeLength = m_validation.CalculateLengthLowLimit(this.m_reducing_Length);
            lowestTeeLength = lowestTeeLength + Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (m_length < lowestTeeLength)
            {
                m_length = Math.Round(lowestTeeLength + 0.004, 2);
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);

            }
            m_validation.TeeLength = m_length;
            // check branch2 offset limit
            lowerOffset = m_validation.CalculateBranchOffsetLowLimit(0);
            lowerOffset = lowerOffset + Branch.LowestMainDistance;
            if (m_branch2_Offset < lowerOffset)
            {
                m_branch2_Offset = Math.Round(lowerOffset + 0.004, 2);
                this._bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
            }
            upperOffset = m_validation.CalculateBranchOffsetUpperLimit(this.m_reducing_Length) - Branch.LowestRunDistance;
            if (lowerOffset > upperOffset)
            {
                m_length += (lowerOffset - upperOffset);
                m_length = Math.Round(m_length + 0.004, 2);
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);
                m_validation.TeeLength = this.m_length;
                upperOffset += (lowerOffset - upperOffset);
            }
            if (m_branch2_Offset > upperOffset)
            {
                m_branch2_Offset = Math.Round(upperOffset + 0.004, 2);
                this._bmECObject.SetDoubleValue("BRANCH2_OFFSET", this.m_branch2_Offset);
            }

            //主管上直接加TEE的话侧管的大小不能小于主管但是不能比主管大2D. CR466634
            lowestTeeLength = m_validation.CalculateLengthLowLimit(this.m_reducing_Length);
            lowestTeeLength = lowestTeeLength + Branch.LowestMainDistance + Branch.LowestRunDistance;
            //主管小于最小距离的时候肯定这些都是没有意义了的。
            if (m_length < lowestTeeLength)
            {
                m_length = Math.Round(lowestTeeLength + 0.004, 2);
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);
            }
            }
            // This call sits outside the manufacturer check, so it runs for every component and
            // may overwrite the lengths and offsets settled above.
            DoubleWallLindabCalculations();
        }


    }
}
