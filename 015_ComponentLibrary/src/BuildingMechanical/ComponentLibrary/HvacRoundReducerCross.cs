/*
 * Models a round HVAC cross fitting. A main body of revolution tapers from the main diameter at
 * the origin to the run diameter at LENGTH along +X, and two angled branches leave it on opposite
 * sides: branch 1 toward −Z and branch 2 toward +Z. Setup loads the parameters from _bmECObject
 * through setFittingDefaults, which clamps them and runs checkBranch1 and checkBranch2 for up to
 * six passes each to move offsets and stretch lengths until the branch outlines clear the main
 * outline. Changed values are written back to the instance. Setup then places the four ports and
 * six placement points. Create3DElements calls Setup first and then builds the solid, insulation,
 * end preps and centre lines from the same m_ fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents {
    /// <summary>
    /// The m_ fields are shared state: setFittingDefaults fills them, and Setup, the two check
    /// methods and the geometry builders read them. The port fields mirror entries of _ports in the
    /// order main, run, branch 1, branch 2, and Setup relies on that order when it re-reads them by
    /// index.
    /// </summary>
    public class HvacRoundReducerCross : HvacComponent {
        //fitting parameters
        private bool m_initialized = false; //first time;
        /// <summary>
        /// Branch angles are in degrees and clamped to 30..90 by setFittingDefaults. At 90 the
        /// branch axis is perpendicular to the main axis.
        /// </summary>
        private double  m_branch1_Angle;
        private double  m_branch1_Diameter;
        private double  m_branch1_Length;
        /// <summary>
        /// X position on the main axis where the branch axis starts. It may be negative down to
        /// −MAIN_DIAMETER/2/cos(90−angle), and the check methods may move it to keep the branch
        /// outline inside the fitting.
        /// </summary>
        private double  m_branch1_Offset;
        private double  m_branch2_Angle;
        private double  m_branch2_Diameter;
        private double  m_branch2_Length;
        private double  m_branch2_Offset;
        /// <summary>
        /// Main body length along +X, from the main port at the origin to the run port. The check
        /// methods may lengthen it.
        /// </summary>
        private double  m_length;
        private double  m_main_Diameter;
        /// <summary>
        /// Kept no larger than m_main_Diameter, so the main body only ever narrows toward the run
        /// port.
        /// </summary>
        private double  m_run_Diameter;
        /// <summary>
        /// Radial flare added to each side of a branch base. It is not read from the instance: it
        /// is reset to 0 and recomputed from branch length and cone angle inside the check methods.
        /// </summary>
        private double  m_cone1_Offset;
        /// <summary>
        /// Full included cone angle in degrees, clamped to 0..45. Values up to 0.001 are treated as
        /// no cone.
        /// </summary>
        private double  m_cone1_Angle;
        private double  m_cone2_Offset;
        private double  m_cone2_Angle;

        //Ports
        protected RoundGasPort mainPort;
        /// <summary>
        /// The constructor creates all four ports and adds them to _ports. Setup may later replace
        /// these references with the list entries.
        /// </summary>
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort1;
        protected RoundGasPort branchPort2;        
        
        //*********************************************************************
        //* Constructor and INIT methods [public]                             *
        //*********************************************************************
        public HvacRoundReducerCross () {
            // Marks the component as HVAC before any ports are created.
            _discipline = (ushort)BMdDiscipline.BMdDiscipline_HVAC;

            mainPort = new RoundGasPort();
            mainPort.ID = (int)BMHvacEITInstancePort.Main;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort ();
            runPort.ID = (int)BMHvacEITInstancePort.Run;
            runPort.Name = "RUN_PORT";

            branchPort1 = new RoundGasPort ();
            branchPort1.ID = (int)BMHvacEITInstancePort.Branch_1;
            branchPort1.Name = "BRANCH1_PORT";

            branchPort2 = new RoundGasPort();
            branchPort2.ID = (int)BMHvacEITInstancePort.Branch_2;
            branchPort2.Name = "BRANCH2_PORT";

            // The add order fixes the indices 0..3 that Setup uses to re-read main, run, branch 1
            // and branch 2.
            _ports.Add (mainPort);
            _ports.Add (runPort);
            _ports.Add (branchPort1);
            _ports.Add (branchPort2);
        }

        //override the setup method
        public override void Setup()
            {
            if (!m_initialized)
                {
                //do one-time-only initialization if necessary
                m_initialized = true;
                }

            // base.Setup runs before the port fields are re-read from _ports. The fields therefore
            // follow whatever objects the list holds afterwards. Run and branch ports are re-read
            // only when exactly four entries exist; otherwise they keep their previous references.
            base.Setup();

            // Main port
            mainPort = _ports [0] as RoundGasPort;
            // With any other count the three non-main fields keep their constructor objects, but
            // _ports[0] still replaces mainPort and may yield null if it is not a RoundGasPort.
            if (_ports.Count == 4)
                {
                runPort = _ports [1] as RoundGasPort;
                branchPort1  = _ports [2] as RoundGasPort;
                branchPort2  = _ports [3] as RoundGasPort;
                }

            // reset the values,upd the old files and SSTs
            setFittingDefaults();

            // Main port
            if (mainPort != null)
                {
                // The main port sits at the origin facing −X, away from the body. Orientation is
                // +Z for both main-axis ports.
                mainPort.Location = DPoint3d.FromXYZ (0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ (0,0,1);
                mainPort.Direction = DVector3d.FromXYZ (-1,0,0);
                mainPort.Diameter = m_main_Diameter;
                }

            // Run port
            if (runPort != null)
                {
                // The run port sits at the far end of the main body, after setFittingDefaults may
                // have lengthened m_length, and faces +X.
                runPort.Location = DPoint3d.FromXYZ (m_length, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ (0,0,1);
                runPort.Direction = DVector3d.FromXYZ (1,0,0);
                runPort.Diameter = m_run_Diameter;
                }

            // Branch 1 port position comes from its angle in radians. At 90° cos is 0 and sin is
            // 1, so the port lands at (offset, 0, −length). At 30° with offset 100 and length 200
            // it lands at (100+173.2, 0, −100).
            double angle1 = m_branch1_Angle   * Math.PI/180;
            double cos1   = Math.Cos  (angle1);
            double sin1   = Math.Sin  (angle1);

            // A fresh cursor rotated about its up axis by the branch angle supplies the port
            // frame. Its column 0 becomes the port direction and column 2 the orientation, both
            // normalised.
            BMCursor theCursor = new BMCursor ();
            theCursor.Rotate (BMdCursorDirection.BMdCursorDirection_Up, angle1);

            DVector3d vDir, vOrient;
            vDir    = theCursor.Orientation.GetColumn (0);
            vOrient = theCursor.Orientation.GetColumn (2);
            vOrient.NormalizeInPlace ();
            vDir.NormalizeInPlace    ();

            // Each branch position is rebuilt from the origin, so the branch 1 and branch 2
            // calculations do not leak into each other.
            DPoint3d ptTmp = DPoint3d.FromXYZ (0,0,0);

            ptTmp.X += m_branch1_Offset + m_branch1_Length * cos1;
            // Subtracting puts branch 1 on the −Z side; branch 2 below adds instead.
            ptTmp.Z -= m_branch1_Length * sin1;

            if (branchPort1 != null)
                {
                branchPort1.Location    = ptTmp;
                branchPort1.Orientation = vOrient;
                branchPort1.Direction   = vDir;
                branchPort1.Diameter    = m_branch1_Diameter;        
                }

            // Branch 2 mirrors branch 1: its Z is positive and its cursor rotates by the negative
            // angle. With the same parameters the two ports are symmetric about the main axis.
            double angle2 = m_branch2_Angle  * Math.PI/180;
            double cos2   = Math.Cos (angle2);
            double sin2   = Math.Sin (angle2);

            ptTmp = DPoint3d.FromXYZ (0,0,0);
            ptTmp.X += m_branch2_Offset + m_branch2_Length * cos2;
            ptTmp.Z += m_branch2_Length * sin2;

            // A new cursor is needed because the previous one already carries the branch 1
            // rotation.
            theCursor = new BMCursor();
            theCursor.Rotate (BMdCursorDirection.BMdCursorDirection_Up, -angle2);

            vDir = theCursor.Orientation.GetColumn (0);
            vOrient = theCursor.Orientation.GetColumn (2);
            vOrient.NormalizeInPlace ();
            vDir.NormalizeInPlace ();

            if (branchPort2 != null)
                {
                branchPort2.Location = ptTmp;
                branchPort2.Orientation = vOrient;
                branchPort2.Direction = vDir;
                branchPort2.Diameter = m_branch2_Diameter;
                }

            // Placement points are rebuilt on every Setup. The four non-null ports are added in
            // list order, and then two non-port points follow at each branch offset on the main
            // axis. Those two are added even when a branch port is null.
            _placementPoints.Clear ();
            // main port
            if (mainPort != null)
                {
                    PlacementPoint pt = new PlacementPoint(mainPort);
                    pt.IsPort = true;
                    _placementPoints.Add (pt);
                }
            // run port
            if (runPort != null)
                {
                    PlacementPoint pt = new PlacementPoint(runPort);
                    pt.IsPort = true;
                    _placementPoints.Add (pt);
                }
            // branch port 1
            if (branchPort1 != null)
                {
                    PlacementPoint pt = new PlacementPoint (branchPort1);
                    pt.IsPort = true;
                    _placementPoints.Add (pt);
                }
            // branch port 2
            if (branchPort2 != null)
                {
                    PlacementPoint pt = new PlacementPoint (branchPort2);
                    pt.IsPort = true;
                    _placementPoints.Add (pt);
                }
            // offset point 1
            ptTmp = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
                 {
                    PlacementPoint pt = new PlacementPoint(ptTmp);
                    pt.IsPort = false;
                    _placementPoints.Add (pt);
                }
            // offset point 2
            ptTmp = DPoint3d.FromXYZ (m_branch2_Offset, 0, 0);
                 {
                    PlacementPoint pt = new PlacementPoint(ptTmp);
                    pt.IsPort = false;
                    _placementPoints.Add (pt);
                }            
            return;
            }

        //*********************************************************************
        //* Create3DElements                                                  *
        //*********************************************************************
        public override List<ElementHolder> Create3DElements () {
            // The area is reset before Setup and geometry run. CalculateOutsideSurfaceArea later
            // fills it from the gathered element.
            surfaceArea = 0.0;
            List<ElementHolder> elemHolder = new List<ElementHolder> ();
            //validate ends before doing any 3D - cannot calculate 3D unless all ends are valid.
            Setup ();

// Main section
            BMechEndData end0 = new BMechEndData();
            // Setup has already clamped and corrected the fields used here, so the solid matches
            // the ports just placed. Depth equals width because every end is round.
            end0.Width = m_main_Diameter;
            end0.Depth = end0.Width;
            end0.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end1 = new BMechEndData();
            end1.Width = m_run_Diameter;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.BMdEndShape_Round;

            // One gathered element collects all three bodies: the main taper and both branches. It
            // becomes a single element holder below.
            BMGatheredElement ge = _app.CreateGatheredElement ();
            ge.isHVAC = true;

            ge.Cursor.Initialize ();
            ge.Cursor.Location = DPoint3d.Zero;
            // Adds the main taper as a body of revolution from end0 (main diameter) to end1 (run
            // diameter) over m_length, starting at the origin.
            ge.AddSurface (end0, end1, DPoint3d.Zero,
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_length);

            ge.Cursor.Location = DPoint3d.Zero;
            // The main body set is saved at a point offset from the origin by half the main width
            // along the cursor's up direction.
            ge.SaveBodySet (ge.Cursor.TranslatePointByDirection (ge.Cursor.Location, 
                            BMdCursorDirection.BMdCursorDirection_Up,
                            end0.Width/2), 0);

// Branch section 1
            BMechEndData end2 = new BMechEndData();
            // The branch base is widened by the cone offset on both sides. For example, a 100
            // branch with a 20 cone offset gives a 140 base that narrows to 100 at the port.
            end2.Width = m_branch1_Diameter + (m_cone1_Offset*2);
            end2.Depth = end2.Width;
            end2.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end3 = new BMechEndData();
            end3.Width = m_branch1_Diameter;
            end3.Depth = end3.Width;
            end3.Shape = BMdEndShape.BMdEndShape_Round;

            // The cursor is re-initialised before rotating, so branch 1's rotation is absolute and
            // not added to any earlier state.
            ge.Cursor.Initialize ();
            // The branch solid starts at the branch offset on the main axis and is rotated by the
            // positive branch angle. Branch 2 below uses the negative angle to mirror it.
            ge.Cursor.Rotate (BMdCursorDirection.BMdCursorDirection_Up, Angle.DegreesToRadians(m_branch1_Angle));
            ge.Cursor.Location = DPoint3d.FromXYZ (m_branch1_Offset,0,0);
            ge.AddSurface (end2, end3, DPoint3d.FromXYZ (0,0,0),
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_branch1_Length);

            // Each branch body set is saved at the branch's own start point on the main axis.
            ge.SaveBodySet (ge.Cursor.Location, 0);

// Branch section 2

            BMechEndData end4 = new BMechEndData ();
            // Same flare rule as branch 1, using the cone offset computed by checkBranch2.
            end4.Width = m_branch2_Diameter + (m_cone2_Offset * 2);
            end4.Depth = end4.Width;
            end4.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end5 = new BMechEndData ();
            end5.Width = m_branch2_Diameter;
            end5.Depth = end5.Width;
            end5.Shape = BMdEndShape.BMdEndShape_Round;


            // The cursor is re-initialised again so branch 2's rotation does not stack on branch
            // 1's.
            ge.Cursor.Initialize ();
            ge.Cursor.Rotate (BMdCursorDirection.BMdCursorDirection_Up, Angle.DegreesToRadians (-m_branch2_Angle));
            ge.Cursor.Location = DPoint3d.FromXYZ (m_branch2_Offset, 0.0, 0.0);
            ge.AddSurface (end4, end5, DPoint3d.FromXYZ (0,0,0),
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_branch2_Length);

            ge.SaveBodySet (ge.Cursor.Location, 0);


            // Create turns the gathered bodies into one element holder. Surface area and symbology
            // are applied to that list next.
            elemHolder.Add(ge.Create());

            // Records the outside area reported by the gathered element into surfaceArea.
            CalculateOutsideSurfaceArea (ge.SurfaceArea);
            // Exterior symbology is applied before insulation, end preps and centre lines are
            // appended, so it covers only the solid.
            SetTypeAndSymbology (ref elemHolder, BMdGraphicsType.BMdGraphicsType_Exterior);

            // Create insulation
            if (_insulationThickness != 0.0)
                {
                List <ElementHolder> insulation = CreateInsulation();
                if (insulation != null)
                   elemHolder.AddRange (insulation);
                }

            // Create End preps
            elemHolder.AddRange (CreateHvacEndPreps());
            // Centre lines are built last. CreateCenterLine reads all four port locations, which
            // Setup set at the start of this method.
            elemHolder.AddRange(CreateCenterLine());
            return elemHolder;
        }
        
        /// <summary>
        /// Rebuilds the same three bodies as Create3DElements with every end width increased by
        /// twice the insulation thickness. Cone flare is added on top, while lengths, offsets and
        /// angles stay unchanged. For example, a 300 main with 25 insulation gives 350. It does not
        /// call Setup, so it uses the fields from the last Setup. Insulation symbology is applied
        /// to the result at the end.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            //retval
            List<ElementHolder> elemHolder = new List<ElementHolder> ();

// Main section

            BMechEndData end0 = new BMechEndData();
            end0.Width = m_main_Diameter + _insulationThickness * 2;
            end0.Depth = end0.Width;
            end0.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end1 = new BMechEndData();
            end1.Width = m_run_Diameter + _insulationThickness * 2;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.BMdEndShape_Round;

            BMGatheredElement ge = _app.CreateGatheredElement();

            ge.Cursor.Initialize();
            ge.Cursor.Location = DPoint3d.Zero;
            ge.AddSurface(end0, end1, DPoint3d.Zero,
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_length);

            ge.Cursor.Location = DPoint3d.Zero;
            // Saved at half the insulated main width, matching how the exterior body set is
            // positioned.
            ge.SaveBodySet(ge.Cursor.TranslatePointByDirection(ge.Cursor.Location,
                            BMdCursorDirection.BMdCursorDirection_Up,
                            end0.Width / 2), 0);

// Branch section 1

            BMechEndData end2 = new BMechEndData();
            // Insulated branch base: for example, branch 100, insulation 25 and cone offset 20
            // give 100+50+40 = 190.
            end2.Width = m_branch1_Diameter + _insulationThickness * 2 + (m_cone1_Offset * 2);
            end2.Depth = end2.Width;
            end2.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end3 = new BMechEndData();
            end3.Width = m_branch1_Diameter + _insulationThickness * 2;
            end3.Depth = end3.Width;
            end3.Shape = BMdEndShape.BMdEndShape_Round;

            // As in the exterior build, the cursor is reset before each branch rotation so the two
            // branches mirror each other.
            ge.Cursor.Initialize();
            ge.Cursor.Rotate(BMdCursorDirection.BMdCursorDirection_Up, Angle.DegreesToRadians(m_branch1_Angle));
            ge.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0, 0);
            ge.AddSurface(end2, end3, DPoint3d.FromXYZ(0, 0, 0),
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_branch1_Length);

            ge.SaveBodySet(ge.Cursor.Location, 0);

// Branch section 2

            BMechEndData end4 = new BMechEndData();
            end4.Width = m_branch2_Diameter + _insulationThickness * 2 + (m_cone2_Offset * 2);
            end4.Depth = end4.Width;
            end4.Shape = BMdEndShape.BMdEndShape_Round;

            BMechEndData end5 = new BMechEndData();
            end5.Width = m_branch2_Diameter + _insulationThickness * 2;
            end5.Depth = end5.Width;
            end5.Shape = BMdEndShape.BMdEndShape_Round;


            ge.Cursor.Initialize();
            ge.Cursor.Rotate(BMdCursorDirection.BMdCursorDirection_Up, Angle.DegreesToRadians(-m_branch2_Angle));
            ge.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            ge.AddSurface(end4, end5, DPoint3d.FromXYZ(0, 0, 0),
                           BMdGraphicsType.BMdGraphicsType_Exterior,
                           BMdComponentType.BMdComponentType_BodyOfRevolution,
                           m_branch2_Length);

            ge.SaveBodySet(ge.Cursor.Location, 0);

            // One element holder carries all three insulation bodies. It is tagged as insulation
            // after being built with exterior graphics type.
            elemHolder.Add(ge.Create());

            if (elemHolder != null)
            SetTypeAndSymbology(ref elemHolder, BMdGraphicsType.BMdGraphicsType_Insulation);

            return elemHolder;
            }
        /// <summary>
        /// Builds three lines: main port to run port, and one from each branch's start point to its
        /// port. It reads the locations of all four port fields, so it expects Setup to have set
        /// them.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> elemHolder = new List<ElementHolder>();
            
// Main section
            elemHolder.Add (_app.CreateLineElement (mainPort.Location, runPort.Location));

// Branch section 1

            DPoint3d positionUp = DPoint3d.FromXYZ (m_branch1_Offset, 0, 0);

            // With a negative offset the branch axis meets the main axis at x = 0, so the start
            // point moves onto the Z axis by offset·tan(angle). For example, offset −50 at 45°
            // gives (0, 0, −50), on branch 1's −Z side.
            if (m_branch1_Offset < 0)  // if offset is negative point is in middle of fitting, interrsection with centreline
                {
                double itan = Math.Tan (m_branch1_Angle*Math.PI/180);
                positionUp = DPoint3d.FromXYZ (0, 0 ,m_branch1_Offset*itan);
                }
           // With a zero or positive offset, positionUp keeps its initial value (offset, 0, 0).
           elemHolder.Add (_app.CreateLineElement (positionUp, branchPort1.Location));

// Branch section 2
            if (m_branch2_Offset < 0)  // if offset is negative point is in middle of fitting, interrsection with centreline
                {
                // Branch 2 negates the product to land on the +Z side. For example, offset −50 at
                // 45° gives (0, 0, 50).
                double itan = Math.Tan (m_branch2_Angle*Math.PI/180);
                positionUp = DPoint3d.FromXYZ (0, 0 ,-m_branch2_Offset*itan);
                }
            else
                {
                // positionUp still holds the branch 1 start point, so it is explicitly reset for
                // branch 2's non-negative offset.
                positionUp = DPoint3d.FromXYZ (m_branch2_Offset, 0, 0);
                }

           elemHolder.Add (_app.CreateLineElement (positionUp, branchPort2.Location));

            if (elemHolder != null)
                {
                SetTypeAndSymbology (ref elemHolder, BMdGraphicsType.BMdGraphicsType_CenterLine);
                }

            return elemHolder;
            }

        /// <summary>
        /// Performs one correction pass for branch 1. It clamps and adjusts m_length,
        /// m_branch1_Offset, m_branch1_Length and the cone, and returns true as soon as it changes
        /// something that needs another pass. The ref flags are only ever set to true here, so
        /// across passes they record which properties setFittingDefaults must write back.
        /// br_OffsetUp also stops the upper-offset correction from being applied more than once in
        /// the six-pass loop.
        /// </summary>
        bool checkBranch1 (ref bool br_OffsetLow, ref bool br_OffsetUp, ref bool br_Cone, ref bool br_Length, ref bool cr_Length)
            {
            double of_R = 0; //value, normally offset
            double wm_R = 1; //value, normally width main (maxium width)
            double wb_R = 2; //value, normally width branch (minium width)
            double tmpLength1 = 0; //length updated offset
            double tmpOffset1 = 0; //offset update length
            double tmpOffset2 = 0; //offset update angle
            double tmpTan;     // tangens of (90-bracket angle foe correction)
            double tmp;        // temp

            // Trig uses the complement of the branch angle. At 90° it gives sin 0, cos 1, tan 0;
            // at 30° it gives sin 0.866, cos 0.5, tan 1.732.
            double sin = Math.Sin (Angle.DegreesToRadians (90.0 - m_branch1_Angle));
            double cos = Math.Cos (Angle.DegreesToRadians (90.0 - m_branch1_Angle));
            double tan = Math.Tan (Angle.DegreesToRadians (90.0 - m_branch1_Angle));

            // tmpTan is a 0.1/cos margin added to each correction so the next pass lands just
            // clear of the limit. For example, at 30° cos is 0.5, so the margin is 0.2. When cos
            // is 1 (90°) the margin is 0.
            tmp = 0.1;
            if (cos < 1)
                tmpTan = tmp/cos;
            else
                tmpTan = 0;

            // check branch1 dia. minium
            wb_R = m_branch1_Diameter;

            // The main body must be at least as long as the branch diameter. Changing it sets
            // cr_Length so LENGTH is written back.
            if (m_length < wb_R)
                {
                m_length = wb_R;
                cr_Length = true;
                }

            // check branch1 offset
            if (m_branch1_Offset < 0)
                {
                // Lower bound for a negative offset: half the main diameter over cos. For example,
                // main 200 at 60° gives cos 0.866 and a bound of 115.5, so an offset of −150
                // becomes −115.5.
                of_R = m_main_Diameter*0.5/cos;   // minimum offset

                if ((m_branch1_Offset + of_R) < 0)
                    {
                    m_branch1_Offset = -of_R;
                    br_OffsetLow = true;
                    }
                }

            //zero offset
            tmpLength1 = m_branch1_Diameter*0.5*tan + m_run_Diameter*0.5/cos;

            // check branch1 length
            if (m_branch1_Length < tmpLength1)
                {
                // Minimum branch length: branch radius·tan plus run radius/cos. At 90° with run
                // 200 this is 100, and the margin is 0. This does not return, so the pass
                // continues with the new length.
                m_branch1_Length = tmpLength1 + tmpTan;
                br_Length = true;
                }

            double wtmp;
            double xtmp;

            // calculate reducer cone
            if (m_cone1_Angle > 0.001)    // ignore nearly 0
                {
                // wm_R is the main diameter interpolated linearly at the branch offset. For
                // example, main 300, run 200, length 500 and offset 250 give 250. The cone flare
                // is branch length·tan(half cone angle): length 200 with a 20° cone gives 35.3.
                wm_R = m_main_Diameter - (m_main_Diameter - m_run_Diameter)/m_length * m_branch1_Offset;
                m_cone1_Offset = m_branch1_Length * Math.Tan (Angle.DegreesToRadians (m_cone1_Angle * 0.5));
                wtmp = (wm_R - m_branch1_Diameter * sin)*0.5;

                // The flare is capped at half of what is left of wm_R after the projected branch
                // diameter, and never goes below 0. The cone angle is then recomputed from the
                // capped flare as 2·atan(flare/length). Results under 0.0001° become 0.
                if (m_cone1_Offset > wtmp)
                    {
                    m_cone1_Offset = wtmp;
                    if (m_cone1_Offset < 0)
                        m_cone1_Offset = 0;

                    m_cone1_Angle = Angle.RadiansToDegrees (Math.Atan2 (m_cone1_Offset, m_branch1_Length)) * 2.0;
                    if (m_cone1_Angle < 0.0001)
                        m_cone1_Angle = 0;

                    br_Cone = true;
                    }
                }

            // calculate points for interference
            xtmp = m_length * 0.5 + (m_main_Diameter - m_run_Diameter) * 0.5;
            // wtmp is reused here as the taper factor: the radius drop per unit length. For
            // example, (300−200)·0.5/500 = 0.1. xtmp extends the main outline beyond both ends so
            // crossings near the ports are still found.
            wtmp = (m_main_Diameter - m_run_Diameter) * 0.5 / m_length;   // taper   factor

            double xpos, zpos;

            xpos = - xtmp;          // shoulder of tapered pipe (small end)
            zpos = -m_main_Diameter * 0.5 - wtmp * xtmp;

            DPoint3d main1 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = xtmp+m_length;   // shoulder of tapered pipe (small end) 
            zpos += wtmp * (m_length + xtmp*2.0);

            zpos = -m_run_Diameter*0.5 + wtmp * xtmp;

            // main1 to main2 is the −Z outline of the tapered main body, extended by xtmp past
            // each end. The radius at x is main/2 − wtmp·x.
            DPoint3d main2 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch1_Offset-(m_branch1_Diameter*0.5 + m_cone1_Offset)*cos; // shoulder left side
            zpos = -(m_branch1_Diameter*0.5 + m_cone1_Offset) * sin;

            // branch1 to branch2 is the branch's left outline, from the flared base shoulder to
            // the port end. At 90° it runs from (offset − radius − flare, 0) to (offset − radius,
            // −length).
            DPoint3d branch1 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch1_Offset+m_branch1_Length*sin-m_branch1_Diameter*0.5*cos;
            zpos = -m_branch1_Length*cos-m_branch1_Diameter*0.5*sin;

            DPoint3d branch2 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch1_Offset+(m_branch1_Diameter*0.5 + m_cone1_Offset)*cos; // shoulder right side
            zpos = (m_branch1_Diameter*0.5 + m_cone1_Offset) * sin;

            // branch3 to branch4 is the right outline, mirrored across the branch axis. At 90° it
            // runs from (offset + radius + flare, 0) to (offset + radius, −length).
            DPoint3d branch3 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch1_Offset+m_branch1_Length*sin+m_branch1_Diameter*0.5*cos;
            zpos = -m_branch1_Length*cos+m_branch1_Diameter*0.5*sin;

            DPoint3d branch4 = DPoint3d.FromXYZ (xpos, 0, zpos);

            // intersection check
            DPoint3d ptInsect = new DPoint3d ();
            ElementHolder[] path = new ElementHolder [2];

            // check intersections of big tapered end and left shoulder

            path [0] = _app.CreateLineElement (main1, main2);
            path [1] = _app.CreateLineElement (branch1, branch2);

            // A zero result is treated as a found crossing, with ptInsect holding the point. The
            // argument 5 is passed through unchanged.
            if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                {
                // If the left outline crosses the main outline at or before the main port, the
                // offset moves right by |x| plus a taper term divided by tan(angle − half cone),
                // plus the margin.
                if (ptInsect.X <= 0)          // add 10 cm, left
                    {
                    double tan1 = (m_branch1_Angle-m_cone1_Angle*0.5)*Math.PI/180;
                    tmpOffset1 = m_branch1_Offset + Math.Abs (ptInsect.X) + wtmp*Math.Abs (ptInsect.X)/Math.Tan (tan1);

                    m_branch1_Offset = tmpOffset1  + tmpTan;
                    br_OffsetLow = true;
                    return true;                      // exit do while
                    }
                }
            else
                {
                // check run end
                tmpOffset2 = m_branch1_Diameter*0.5/cos - m_main_Diameter*0.5*tan;
                // Without a left crossing, the offset must still be at least branch radius/cos −
                // main radius·tan. At 90° that is the branch radius.
                if (m_branch1_Offset < tmpOffset2)
                    {
                    m_branch1_Offset = tmpOffset2  + tmpTan;
                    br_OffsetLow = true;
                    return true;                      // exit do while
                    }

                // check upper branch end, length
                path [1] = _app.CreateLineElement (branch3, branch4);
                // If the right outline crosses the main outline, the branch must reach the
                // crossing. The needed length is the shoulder-to-crossing distance times cos(half
                // cone), and the branch is lengthened when that exceeds the current length.
                if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                    {
                    tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone1_Angle*0.5*Math.PI/180);
                    if (tmp > m_branch1_Length)
                        {
                        m_branch1_Length = tmp + tmpTan;
                        br_Length = true;
                        return true;                      // exit do while
                        }
                    }
                }

            // check intersections of big tapered end and right shoulder
            path [1] = _app.CreateLineElement (branch3, branch4);
            // Right outline against the main outline. A crossing at or beyond the run port first
            // pulls the offset left, once, guarded by br_OffsetUp. On later passes it extends
            // m_length to the crossing instead.
            if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                {
                // check main end
                if (ptInsect.X >= m_length)   // add 10 cm, right
                    {
                    double tan1 = (m_branch1_Angle+m_cone1_Angle*0.5)*Math.PI/180;
                    tmp = ptInsect.X - m_length;
                    if (!br_OffsetUp)
                        {
                        tmpOffset1 = m_branch1_Offset - tmp - wtmp*tmp/Math.Tan (tan1);
                        m_branch1_Offset = tmpOffset1 - tmpTan;
                        br_OffsetUp = true;
                        return true;                      // exit do while
                        }

                    // The crossing X is already at least m_length here, so this skips only an
                    // exact hit on the run end.
                    if (tmp > 0)
                        {
                        m_length = ptInsect.X + tmpTan;
                        cr_Length = true;
                        return true;                      // exit do while
                        }
                    }

                // check upper branch end, length
                tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone1_Angle*0.5*Math.PI/180);
                if (tmp > m_branch1_Length)
                    {
                    m_branch1_Length = tmp + tmpTan;
                    br_Length = true;
                    return true;                      // exit do while
                    }
                }
            else
                {
                // check large offset
                tmpOffset2 = m_length - m_branch1_Diameter*0.5/cos - m_main_Diameter*0.5*tan;
                if (m_branch1_Offset > tmpOffset2 && !br_OffsetUp)
                    {
                    m_branch1_Offset = tmpOffset2 - tmpTan;
                    br_OffsetUp = true;
                    return true;                      // exit do while
                    }

                // calculate the new size of tref....
                tmpLength1 = branch3.Distance (ref branch4);
                double dx = branch4.X - branch3.X;   // length x
                double dy = branch4.Z - branch3.Z;   // length y
                branch4.X += dx/tmpLength1*m_branch1_Length;
                branch4.Z += dy/tmpLength1*m_branch1_Length;

                // check upper branch end, length
                path [1] = _app.CreateLineElement (branch3, branch4);
                // A crossing on the extended outline may lengthen the branch or, if it lies past
                // the run port, the main body.
                if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                    {
                    tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone1_Angle*0.5*Math.PI/180);
                    if (m_branch1_Length < tmp)
                        {
                        m_branch1_Length = tmp + tmpTan;
                        br_Length = true;
                        return true;                      // exit do while
                        }

                    // check main end
                    if (ptInsect.X > m_length)
                        {
                        m_length = ptInsect.X + tmpTan;
                        cr_Length = true;
                        return true;                      // exit do while
                        }
                    }

                // check actual length
                tmpLength1 = m_branch1_Diameter*0.5*tan + (m_run_Diameter + m_main_Diameter) * 0.25 / cos;

                // Final floor: branch radius·tan plus the average of run and main diameters
                // halved, over cos. At 90° with main 300 and run 200 this is 125.
                if (m_branch1_Length < tmpLength1)
                    {
                    m_branch1_Length = tmpLength1 + tmpTan;
                    br_Length = true;
                    return true;                      // exit do while
                    }
                }

            // False means this pass changed nothing that needs another pass, so the loop in
            // setFittingDefaults stops.
            return false;
            }

        /// <summary>
        /// Same correction pass as checkBranch1, driven by the branch 2 fields and cone 2. The
        /// interference points are built in the same −Z frame as branch 1, against the same lower
        /// main outline, even though branch 2 is placed on +Z. Its flags are reset separately by
        /// setFittingDefaults.
        /// </summary>
        bool checkBranch2 (ref bool br_OffsetLow, ref bool br_OffsetUp, ref bool br_Cone, ref bool br_Length, ref bool cr_Length)
            {
            double of_R = 0; //value, normally offset
            double wm_R = 1; //value, normally width main (maxium width)
            double wb_R = 2; //value, normally width branch (minium width)
            double tmpLength1 = 0; //length updated offset
            double tmpOffset1 = 0; //offset update length
            double tmpOffset2 = 0; //offset update angle
            double tmpTan;     // tangens of (90-bracket angle foe correction)
            double tmp;        // temp

            // Same complement-angle trig as branch 1, from m_branch2_Angle.
            double sin = Math.Sin (Angle.DegreesToRadians (90.0 - m_branch2_Angle));
            double cos = Math.Cos (Angle.DegreesToRadians (90.0 - m_branch2_Angle));
            double tan = Math.Tan (Angle.DegreesToRadians (90.0 - m_branch2_Angle));

            // 0.1/cos margin, 0 at 90°, added to each branch 2 correction.
            tmp = 0.1;
            if (cos < 1)
                tmpTan = tmp/cos;
            else
                tmpTan = 0;

            // check branch2 dia. minium
            wb_R = m_branch2_Diameter;

            // This can lengthen m_length after branch 1's loop has already finished.
            if (m_length < wb_R)
                {
                m_length = wb_R;
                cr_Length = true;
                }

            // check branch2 offset
            if (m_branch2_Offset < 0)
                {
                // For example, main 200 at 90° gives cos 1 and a bound of 100, so an offset of
                // −130 becomes −100.
                of_R = m_main_Diameter*0.5/cos;   // minimum offset
                if ((m_branch2_Offset + of_R) < 0)
                    {
                    m_branch2_Offset = -of_R;
                    br_OffsetLow = true;
                    }
                }

            //zero offset
            tmpLength1 = m_branch2_Diameter*0.5*tan + m_run_Diameter*0.5/cos;

            // check branch2 length
            if (m_branch2_Length < tmpLength1)
                {
                m_branch2_Length = tmpLength1 + tmpTan;
                br_Length = true;
                }

            double wtmp;
            double xtmp;

            // calculate reducer cone
            if (m_cone2_Angle > 0.001)    // ignore nearly 0
                {
                // Cone 2 flare uses the main diameter interpolated at branch 2's offset and is
                // capped the same way as cone 1.
                wm_R = m_main_Diameter - (m_main_Diameter - m_run_Diameter)/m_length * m_branch2_Offset;
                m_cone2_Offset = m_branch2_Length * Math.Tan (Angle.DegreesToRadians (m_cone2_Angle * 0.5));

                wtmp = (wm_R - m_branch2_Diameter * sin)*0.5;

                if (m_cone2_Offset > wtmp)
                    {
                    m_cone2_Offset = wtmp;
                    if (m_cone2_Offset < 0)
                        m_cone2_Offset = 0;

                    m_cone2_Angle = Angle.RadiansToDegrees (Math.Atan2 (m_cone2_Offset, m_branch2_Length)) * 2.0;
                    if (m_cone2_Angle < 0.0001)
                        m_cone2_Angle = 0;

                    br_Cone = true;
                    }
                }

            // calculate points for interference
            xtmp = m_length * 0.5 + (m_main_Diameter - m_run_Diameter) * 0.5;
            wtmp = (m_main_Diameter - m_run_Diameter) * 0.5 / m_length;   // taper   factor

            double xpos, zpos;

            xpos = -xtmp;          // shoulder of tapered pipe (small end)
            zpos = -m_main_Diameter * 0.5 - wtmp * xtmp;

            DPoint3d main1 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = xtmp+m_length;   // shoulder of tapered pipe (small end) 
            zpos += wtmp * (m_length + xtmp*2.0);

            zpos = -m_run_Diameter*0.5 + wtmp * xtmp;

            // Lower main outline extended past both ends, identical to checkBranch1 but using the
            // current m_length.
            DPoint3d main2 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch2_Offset-(m_branch2_Diameter*0.5 + m_cone2_Offset)*cos; // shoulder left side
            zpos = -(m_branch2_Diameter*0.5 + m_cone2_Offset) * sin;

            DPoint3d branch1 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch2_Offset+m_branch2_Length*sin-m_branch2_Diameter*0.5*cos;
            zpos = -m_branch2_Length*cos-m_branch2_Diameter*0.5*sin;

            DPoint3d branch2 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch2_Offset+(m_branch2_Diameter*0.5 + m_cone2_Offset)*cos; // shoulder right side
            zpos = (m_branch2_Diameter*0.5 + m_cone2_Offset) * sin;

            DPoint3d branch3 = DPoint3d.FromXYZ (xpos, 0, zpos);

            xpos = m_branch2_Offset+m_branch2_Length*sin+m_branch2_Diameter*0.5*cos;
            zpos = -m_branch2_Length*cos+m_branch2_Diameter*0.5*sin;

            DPoint3d branch4 = DPoint3d.FromXYZ (xpos, 0, zpos);

            // intersection check
            DPoint3d ptInsect = new DPoint3d ();
            ElementHolder[] path = new ElementHolder [2];

            // check intersections of big tapered end and left shoulder
            path [0] = _app.CreateLineElement (main1, main2);
            path [1] = _app.CreateLineElement (branch1, branch2);

            // Left outline crossing at or before x = 0 shifts branch 2's offset right.
            if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                {
                if (ptInsect.X <= 0)          // add 10 cm, left
                    {
                    double tan1 = (m_branch2_Angle-m_cone2_Angle*0.5)*Math.PI/180;
                    tmpOffset1 = m_branch2_Offset + Math.Abs (ptInsect.X) + wtmp*Math.Abs (ptInsect.X)/Math.Tan (tan1);

                    m_branch2_Offset = tmpOffset1  + tmpTan;
                    br_OffsetLow = true;
                    return true;                      // exit do while
                    }
                }
            else
                {
                // check run end
                tmpOffset2 = m_branch2_Diameter*0.5/cos - m_main_Diameter*0.5*tan;
                if (m_branch2_Offset < tmpOffset2)
                    {
                    m_branch2_Offset = tmpOffset2 + tmpTan;
                    br_OffsetLow = true;
                    return true;                      // exit do while
                    }

                // check upper branch end, length
                path [1] = _app.CreateLineElement (branch3, branch4);
                if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                    {
                    tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone2_Angle*0.5*Math.PI/180);
                    if (tmp > m_branch2_Length)
                        {
                        m_branch2_Length = tmp + tmpTan;
                        br_Length = true;
                        return true;                      // exit do while
                        }
                    }
                }

            // check intersections of big tapered end and right shoulder
            path [1] = _app.CreateLineElement (branch3, branch4);
            // Right outline crossing past the run port: the offset is pulled back once, then
            // m_length is extended.
            if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                {
                // check main end
                if (ptInsect.X >= m_length)   // add 10 cm, right
                    {
                    double tan1 = (m_branch2_Angle+m_cone2_Angle*0.5)*Math.PI/180;
                    tmp = ptInsect.X - m_length;
                    if (!br_OffsetUp)
                        {
                        tmpOffset1 = m_branch2_Offset - tmp - wtmp*tmp/Math.Tan (tan1);
                        m_branch2_Offset = tmpOffset1 - tmpTan;
                        br_OffsetUp = true;
                        return true;                      // exit do while
                        }

                    if (tmp > 0)
                        {
                        m_length = ptInsect.X + tmpTan;
                        cr_Length = true;
                        return true;                      // exit do while
                        }
                    }

                // check upper branch end, length
                tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone2_Angle*0.5*Math.PI/180);
                if (tmp > m_branch2_Length)
                    {
                    m_branch2_Length = tmp + tmpTan;
                    br_Length = true;
                    return true;                      // exit do while
                    }
                }
            else
                {
                // check large offset
                tmpOffset2 = m_length - m_branch2_Diameter*0.5/cos - m_main_Diameter*0.5*tan;
                // Upper offset clamp applied at most once across branch 2's passes.
                if (m_branch2_Offset > tmpOffset2 && !br_OffsetUp)
                    {
                    m_branch2_Offset = tmpOffset2 - tmpTan;
                    br_OffsetUp = true;
                    return true;                      // exit do while
                    }

                // calculate the new size of tref....
                tmpLength1 = branch3.Distance (ref branch4);
                double dx = branch4.X - branch3.X;   // length x
                double dy = branch4.Z - branch3.Z;   // length y
                branch4.X += dx/tmpLength1*m_branch2_Length;
                branch4.Z += dy/tmpLength1*m_branch2_Length;

                // check upper branch end, length
                path [1] = _app.CreateLineElement (branch3, branch4);
                if (_app.PathIntersect (ref ptInsect, path [0], path [1], 5) == 0)
                    {
                    tmp = branch3.Distance (ref ptInsect)*Math.Cos (m_cone2_Angle*0.5*Math.PI/180);
                    if (m_branch2_Length < tmp)
                        {
                        m_branch2_Length = tmp + tmpTan;
                        br_Length = true;
                        return true;                      // exit do while
                        }

                    // check main end
                    if (ptInsect.X > m_length)
                        {
                        m_length = ptInsect.X + tmpTan;
                        cr_Length = true;
                        return true;                      // exit do while
                        }
                    }

                // check actual length
                tmpLength1 = m_branch2_Diameter*0.5*tan + (m_run_Diameter + m_main_Diameter) * 0.25 / cos;

                // Minimum branch 2 length from the mean of main and run diameters, as for branch
                // 1.
                if (m_branch2_Length < tmpLength1)
                    {
                    m_branch2_Length = tmpLength1 + tmpTan;
                    br_Length = true;
                    return true;                      // exit do while
                    }
                }

            // No change in this pass, so the caller stops looping.
            return false;
            }

        //*********************************************************************
        //* setFittingDefaults                                             *
        //*********************************************************************

        public void setFittingDefaults()
            {
            // Floor for every diameter. Branch angles are limited to 30..90.
            double minWidth = 1.0; //does not update ECinstance, function only
            double minAngle = 30.0;
            double maxAngle = 90.0;

            // Values are re-read from the instance on every call, so earlier in-memory corrections
            // only survive if they were written back below.
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue( "RUN_DIAMETER");
            m_length = _bmECObject.GetDoubleValue( "LENGTH");
            m_branch1_Angle = _bmECObject.GetDoubleValue( "BRANCH1_ANGLE");
            m_branch1_Diameter = _bmECObject.GetDoubleValue( "BRANCH1_DIAMETER");
            m_branch1_Offset = _bmECObject.GetDoubleValue( "BRANCH1_OFFSET");
            m_branch1_Length = _bmECObject.GetDoubleValue( "BRANCH1_LENGTH");
            m_cone1_Angle = _bmECObject.GetDoubleValue( "CONE1_ANGLE");
            m_branch2_Angle = _bmECObject.GetDoubleValue( "BRANCH2_ANGLE");
            m_branch2_Diameter = _bmECObject.GetDoubleValue("BRANCH2_DIAMETER");
            m_branch2_Offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
            m_branch2_Length = _bmECObject.GetDoubleValue( "BRANCH2_LENGTH");
            m_cone2_Angle = _bmECObject.GetDoubleValue( "CONE2_ANGLE");

            //defaults
            m_cone1_Offset = 0;
            // Cone offsets are recomputed from scratch; they stay 0 unless a cone angle above
            // 0.001 is processed in the check methods.
            m_cone2_Offset = 0;

            // check the default values
            if (m_main_Diameter < minWidth)
                {
                // Each clamp updates both the field and the instance property, so the stored
                // instance matches what is drawn. The order matters: run is capped by the
                // already-clamped main, and branches by the clamped run. For example, main 150,
                // run 200 and branch 180 become 150, 150 and 150.
                m_main_Diameter = minWidth;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
                }
            if (m_run_Diameter < minWidth)
                {
                m_run_Diameter = minWidth;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
                }
            if (m_run_Diameter > m_main_Diameter)
                {
                m_run_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
                }
            if (m_branch1_Diameter < minWidth)
                {
                m_branch1_Diameter = minWidth;
                _bmECObject.SetDoubleValue( "BRANCH1_DIAMETER", m_branch1_Diameter);
                }
            if (m_branch1_Diameter > m_run_Diameter)
                {
                m_branch1_Diameter = m_run_Diameter;
                _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
                }
            if (m_branch2_Diameter < minWidth)
                {
                m_branch2_Diameter = minWidth;
                _bmECObject.SetDoubleValue( "BRANCH2_DIAMETER", m_branch2_Diameter);
                }
            if (m_branch2_Diameter > m_run_Diameter)
                {
                m_branch2_Diameter = m_run_Diameter;
                _bmECObject.SetDoubleValue( "BRANCH2_DIAMETER", m_branch2_Diameter);
                }

            // Branch angles below 30 or above 90 degrees are clamped and written back.
            if (m_branch1_Angle < minAngle)
                {
                m_branch1_Angle = minAngle;
                _bmECObject.SetDoubleValue( "BRANCH1_ANGLE", m_branch1_Angle);
                }
            if (m_branch1_Angle > maxAngle)
                {
                m_branch1_Angle = maxAngle;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
                }
            if (m_branch2_Angle < minAngle)
                {
                m_branch2_Angle = minAngle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }
            if (m_branch2_Angle > maxAngle)
                {
                m_branch2_Angle = maxAngle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
                }

            // Cone angles are limited to 0..45 degrees before the branch checks use them.
            if (m_cone1_Angle < 0.0)
                {
                m_cone1_Angle = 0;
                _bmECObject.SetDoubleValue("CONE1_ANGLE", m_cone1_Angle);
                }

            if (m_cone1_Angle > 45.0)
                {
                m_cone1_Angle = 45;
                _bmECObject.SetDoubleValue("CONE1_ANGLE", m_cone1_Angle);
                }
            if (m_cone2_Angle < 0.0)
                {
                m_cone2_Angle = 0;
                _bmECObject.SetDoubleValue("CONE2_ANGLE", m_cone2_Angle);
                }

            if (m_cone2_Angle > 45.0)
                {
                m_cone2_Angle = 45;
                _bmECObject.SetDoubleValue("CONE2_ANGLE", m_cone2_Angle);
                }

            // check position along main
            bool tLen = false;    // changed length
            bool tOffsetLow = false;    // updated offset from low angle check
            bool tcLen = false;    // changed main length
            bool tOffsetUp = false;    // updated offset from high angle check
            bool tCone = false;    // updated cone angle
            // Up to six correction passes for branch 1. The loop stops at the first pass that
            // returns false, and the flags accumulate across passes.
            for (int i = 0; i < 6; i++)
                {
                if (!checkBranch1 (ref tOffsetLow, ref tOffsetUp, ref tCone, ref tLen, ref tcLen))
                    break;
                }


            // Only properties actually changed by the branch 1 passes are written back.
            if (tLen) _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            if (tOffsetLow || tOffsetUp) _bmECObject.SetDoubleValue( "BRANCH1_OFFSET", m_branch1_Offset);
            if (tCone) _bmECObject.SetDoubleValue( "CONE1_ANGLE", m_cone1_Angle);
            if (tcLen) _bmECObject.SetDoubleValue( "LENGTH", m_length);

            // Flags are reset so branch 2's write-back reflects only its own changes. Branch 2's
            // passes start from the main length left by branch 1.
            tLen = false;    // changed length
            tOffsetLow = false;    // updated offset
            tcLen = false;    // changed main length
            tOffsetUp = false;    // updated offset
            tCone = false;    // updated cone angle
            // Up to six correction passes for branch 2, stopping at the first pass that changes
            // nothing.
            for (int i = 0; i < 6; i++)
                {
                if (!checkBranch2 (ref tOffsetLow, ref tOffsetUp, ref tCone, ref tLen, ref tcLen))
                    break;
                }

            if (tLen) _bmECObject.SetDoubleValue( "BRANCH2_LENGTH", m_branch2_Length);
            if (tOffsetLow || tOffsetUp) _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            if (tCone) _bmECObject.SetDoubleValue( "CONE2_ANGLE", m_cone2_Angle);
            // LENGTH is written again if branch 2 changed m_length, overwriting any value written
            // after branch 1.
            if (tcLen) _bmECObject.SetDoubleValue( "LENGTH", m_length);
            }

        }
}
