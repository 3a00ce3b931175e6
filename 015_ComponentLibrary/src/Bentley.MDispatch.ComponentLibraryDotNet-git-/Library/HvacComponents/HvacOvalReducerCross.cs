/*
 * Builds a four-port oval HVAC cross whose run body tapers from the main end to the run end, with
 * two branches that leave the run on opposite sides at angles and may flare toward the run.
 * setFittingDefaults reads the sizes from _bmECObject, clamps them, and writes every changed value
 * back. It then calls checkBranch1 and checkBranch2 repeatedly, which change offsets, lengths,
 * cone angles or the run length until each branch's edges clear the run body. Setup must run
 * first: it places the ports and placement points from those repaired fields. Create3DElements
 * calls Setup, then builds the solid, insulation, end preps and center lines from the same fields.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// The private fields are refilled from the property object on every Setup call, so they
    /// describe only the most recent repaired geometry. All positions are in the component's local
    /// frame: the run lies along +X from the origin, branch 1 drops toward -Z and branch 2 rises
    /// toward +Z.
    /// </summary>
    public class HvacOvalReducerCross : HvacComponent
    {
        //---Geometry variables---//
        private bool m_initialized;
        /// <summary>
        /// Angle in degrees between the run axis and branch 1. setFittingDefaults clamps it to
        /// 30..90, so 90 gives a branch perpendicular to the run.
        /// </summary>
        private double m_branch1_Angle;
        private double m_branch1_Width;
        private double m_branch1_Height;
        /// <summary>
        /// Distance along the branch axis from its start on the run axis to the branch port. The
        /// checks may increase it.
        /// </summary>
        private double m_branch1_Length;
        /// <summary>
        /// X coordinate on the run axis where the branch axis starts. It may be negative, in which
        /// case checkBranch1 bounds how far it may go.
        /// </summary>
        private double m_branch1_Offset;

        /// <summary>
        /// The branch 2 fields mean the same as the branch 1 fields. Branch 2 is mirrored to the +Z
        /// side by using the negated angle.
        /// </summary>
        private double m_branch2_Angle;
        private double m_branch2_Width;
        private double m_branch2_Height;
        private double m_branch2_Length;
        private double m_branch2_Offset;

        /// <summary>
        /// X distance from the main port at the origin to the run port. Either branch check may
        /// lengthen it.
        /// </summary>
        private double m_length;
        /// <summary>
        /// The main profile sits at the origin and the run profile at m_length, and the body tapers
        /// linearly between them. The checks rely on this taper through their Diff slope.
        /// </summary>
        private double m_main_Width;
        private double m_main_Height;
        private double m_run_Width;
        private double m_run_Height;

        /// <summary>
        /// Extra half-size added to the branch profile where it meets the run, so the branch
        /// narrows from base to port. It is reset to 0 on each setFittingDefaults call and only set
        /// in the checks, from the cone angle and the branch length.
        /// </summary>
        private double m_cone1_Offset;
        /// <summary>
        /// Full included flare angle in degrees, clamped to 0..45. Values at or below 0.001 produce
        /// no flare.
        /// </summary>
        private double m_cone1_Angle;
        private double m_cone2_Offset;
        private double m_cone2_Angle;

        //-------- ------ ---------//

        protected OvalGasPort mainPort;
        /// <summary>
        /// Setup rebinds these port fields from _ports by index, so the order in which the
        /// constructor adds them matters.
        /// </summary>
        protected OvalGasPort runPort;
        protected OvalGasPort branchPort1;
        protected OvalGasPort branchPort2;

        //---------- Constructor ---------//
        public HvacOvalReducerCross()
        {
            // Each port gets a fixed ID and name. The ports are added to _ports in the order main,
            // run, branch 1, branch 2, and Setup reads them back at indices 0 to 3.
            _discipline = (ushort)BMdDiscipline.Hvac;

            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPort1 = new OvalGasPort();
            branchPort1.ID = 3;
            branchPort1.Name = "BRANCH1_PORT";

            branchPort2 = new OvalGasPort();
            branchPort2.ID = 4;
            branchPort2.Name = "BRANCH2_PORT";

            this._ports.Add(mainPort);
            this._ports.Add(runPort);
            this._ports.Add(branchPort1);
            this._ports.Add(branchPort2);
        }
        //--------------------------------//

        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // The base setup runs before the ports are rebound and repositioned, so the port
            // placement below works on whatever ports the base leaves in _ports.
            base.Setup();

            // The `as` cast yields null for a list entry that is not an OvalGasPort. Every later
            // port block is guarded by a null check for that reason. The run and branch fields are
            // refreshed only when exactly four ports are present; otherwise they keep their
            // earlier references.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count == 4)
            {
                runPort = _ports[1] as OvalGasPort;
                branchPort1 = _ports[2] as OvalGasPort;
                branchPort2 = _ports[3] as OvalGasPort;
            }

            //------- First Fitting default parameters
            //-- and possible adjustment of parameters which caused an invalid shell
            this.setFittingDefaults();

            //---------------- Update Ports --------------//
            if ((mainPort != null))
            {
                // This placement comes after setFittingDefaults because it uses the widths,
                // heights and lengths that method just read and clamped. The main port faces -X at
                // the origin, and the run port faces +X at the far end.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Width = m_main_Width;
                mainPort.Height = m_main_Height;
            }

            if ((runPort != null))
            {
                // The run port sits at (m_length, 0, 0). If a branch check lengthened the run, the
                // port moves with it.
                runPort.Location = DPoint3d.FromXYZ(m_length, 0.0, 0.0);
                runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Width = m_run_Width;
                runPort.Height = m_run_Height;
            }

            // Angles are stored in degrees and converted here. For example, 45 degrees becomes
            // about 0.785 radians, with cos and sin both about 0.707.
            double angle = this.m_branch1_Angle * Math.PI / 180;
            double Cos_Ang = Math.Cos(angle);
            double Sin_Ang = Math.Sin(angle);


            BMCursor _cursor = new BMCursor();
            // A fresh cursor rotated about its Right direction by the branch angle provides the
            // branch frame. Create3DElements uses the same rotation when it builds the branch 1
            // body.
            _cursor.Rotate(BMdCursorDirection.Right, angle);


            DVector3d dirVector;
            DVector3d orientVector;
            DPoint3d locPoint;
            
            // Column 0 of the rotated orientation becomes the port direction and column 2 its
            // orientation. Both are normalized so the port gets unit vectors.
            dirVector = _cursor.Orientation.GetColumn(0);
            orientVector = _cursor.Orientation.GetColumn(2);
            orientVector.NormalizeInPlace();
            dirVector.NormalizeInPlace();

            locPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            // The port lies at the end of the branch axis. For example, offset 4, length 10 and
            // angle 45 put it at X = 4 + 7.07 = 11.07 and Z = -7.07, below the run.
            locPoint.X += this.m_branch1_Offset + m_branch1_Length * Cos_Ang;
            locPoint.Z -= m_branch1_Length * Sin_Ang;

            if ((branchPort1 != null))
            {
                branchPort1.Location = locPoint;
                branchPort1.Orientation = orientVector;
                branchPort1.Direction = dirVector;
                branchPort1.Width = m_branch1_Width;
                branchPort1.Height = m_branch1_Height;
            }

            // Branch 2 repeats the calculation with its own angle. The location and the cursor
            // rotation reuse the same variables, now for branch 2.
            angle = m_branch2_Angle * Math.PI / 180;
            Cos_Ang = Math.Cos(angle);
            Sin_Ang = Math.Sin(angle);

            locPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            locPoint.X += this.m_branch2_Offset + m_branch2_Length * Cos_Ang;
            // Adding to Z instead of subtracting mirrors branch 2 to the +Z side. The same offset
            // 4, length 10 and 45 degrees would put it at (11.07, 0, 7.07).
            locPoint.Z += m_branch2_Length * Sin_Ang;

            
            _cursor = new BMCursor();
            // Rotating by the negative angle gives branch 2 the mirrored direction. This matches
            // the negated rotation Create3DElements uses for its body.
            _cursor.Rotate(BMdCursorDirection.Right, -angle);

            dirVector = _cursor.Orientation.GetColumn(0);
            orientVector = _cursor.Orientation.GetColumn(2);
            orientVector.NormalizeInPlace();
            dirVector.NormalizeInPlace();

            if ((branchPort2 != null))
            {
                branchPort2.Location = locPoint;
                branchPort2.Orientation = orientVector;
                branchPort2.Direction = dirVector;
                branchPort2.Width = m_branch2_Width;
                branchPort2.Height = m_branch2_Height;
            }

            //------------
            //-- Adjust PlacementPoints
            //------------
            this._placementPoints.Clear();

            // The placement point list is cleared and rebuilt on each Setup call, so repeated
            // calls do not pile up points. Port points come first, in port order, and only for
            // ports that are not null.
            if ((mainPort != null))
            {
                PlacementPoint _pp = new PlacementPoint(mainPort);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            if ((runPort != null))
            {
                PlacementPoint _pp = new PlacementPoint(runPort);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            if ((branchPort1 != null))
            {
                PlacementPoint _pp = new PlacementPoint(branchPort1);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            if ((branchPort2 != null))
            {
                PlacementPoint _pp = new PlacementPoint(branchPort2);
                _pp.IsPort = true;
                this._placementPoints.Add(_pp);
            }

            // Two non-port placement points mark where each branch axis meets the run axis, at
            // (offset, 0, 0). Both are added even when a port is null.
            locPoint = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);
            PlacementPoint _point = new PlacementPoint(locPoint);
            _point.IsPort = false;
            this._placementPoints.Add(_point);

            locPoint = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            _point = new PlacementPoint(locPoint);
            _point.IsPort = false;
            this._placementPoints.Add(_point);
            return;
        }


        public override List<ElementHolder> Create3DElements()
        {
            // The surface area is reset before Setup and the body build, so the value recorded
            // through CalculateOutsideSurfaceArea comes from this build only.
            surfaceArea = 0.0;
            
            List<ElementHolder> retVal = new List<ElementHolder>();
            // Setup re-reads and repairs every parameter and moves the ports. All the geometry
            // below therefore uses the repaired fields, not stale ones.
            this.Setup();


            // 3DCOMPONENT gathered element cut at zero height
            BMechEndData _mainHeadData = new BMechEndData();
            _mainHeadData.Width = m_main_Width;
            _mainHeadData.Depth = m_main_Height;
            // The main and run end profiles use the main and run width as Width and the height as
            // Depth.
            _mainHeadData.Shape = BMdEndShape.Round;

            BMechEndData _runHeadData = new BMechEndData();
            _runHeadData.Width = m_run_Width;
            _runHeadData.Depth = m_run_Height;
            _runHeadData.Shape = BMdEndShape.Round;

            BMGatheredElement gatheredTee = _app.CreateGatheredElement();
            gatheredTee.isHVAC = true;

            //---- SAVE BODY INTO SET ---
            //-- Save body for run 
            gatheredTee.Cursor.Initialize();
            gatheredTee.Cursor.Location = DPoint3d.Zero;
            // The run body is swept over m_length from the main profile to the run profile. This
            // produces the linear taper that the branch checks model with Diff.
            gatheredTee.AddSurface(_mainHeadData, _runHeadData, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, m_length);

            //-- Save cut body for run 
            gatheredTee.Cursor.Location = DPoint3d.Zero;
            // The run body is saved into the set using a point moved from the origin by half the
            // main width in the cursor's Right direction.
            gatheredTee.SaveBodySet(gatheredTee.Cursor.TranslatePointByDirection(gatheredTee.Cursor.Location, BMdCursorDirection.Right, _mainHeadData.Width / 2), 0);

            //-- Save body for branch 1
            BMechEndData _branch_1_HeadData_Cone = new BMechEndData();
            // The branch start profile is enlarged by the cone offset on each side. For example,
            // width 10 with cone offset 2 gives 14 at the run, narrowing to 10 at the port.
            _branch_1_HeadData_Cone.Width = m_branch1_Width + m_cone1_Offset * 2;
            _branch_1_HeadData_Cone.Depth = m_branch1_Height + m_cone1_Offset * 2;
            _branch_1_HeadData_Cone.Shape = BMdEndShape.Round;

            BMechEndData _branch_1_HeadData = new BMechEndData();
            _branch_1_HeadData.Width = m_branch1_Width;
            _branch_1_HeadData.Depth = m_branch1_Height;
            _branch_1_HeadData.Shape = BMdEndShape.Round;

            gatheredTee.Cursor.Initialize();
            // The cursor is reset before each branch so the rotations do not compound. It is then
            // turned by the branch angle and moved to the branch start on the run axis.
            gatheredTee.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(m_branch1_Angle));
            gatheredTee.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);

            // The branch body is swept over m_branch1_Length from the flared profile to the
            // nominal profile. It ends where Setup placed branch port 1.
            gatheredTee.AddSurface(_branch_1_HeadData_Cone, _branch_1_HeadData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.Undefined, m_branch1_Length);
            gatheredTee.SaveBodySet(gatheredTee.Cursor.Location, 0);

            //-- Save body for branch 2
            BMechEndData _branch_2_HeadData_Cut = new BMechEndData();
            _branch_2_HeadData_Cut.Width = m_branch2_Width + m_cone2_Offset * 2;
            _branch_2_HeadData_Cut.Depth = m_branch2_Height + m_cone2_Offset * 2;
            _branch_2_HeadData_Cut.Shape = BMdEndShape.Round;

            BMechEndData _branch_2_HeadData = new BMechEndData();
            _branch_2_HeadData.Width = m_branch2_Width;
            _branch_2_HeadData.Depth = m_branch2_Height;
            _branch_2_HeadData.Shape = BMdEndShape.Round;

            gatheredTee.Cursor.Initialize();
            // The negated angle sends branch 2 to the +Z side, matching its port from Setup.
            gatheredTee.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(-m_branch2_Angle));
            gatheredTee.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);

            gatheredTee.AddSurface(_branch_2_HeadData_Cut, _branch_2_HeadData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.Undefined, m_branch2_Length);
            gatheredTee.SaveBodySet(gatheredTee.Cursor.Location, 0);

            //-- Save branch body
            retVal.Add(gatheredTee.Create());
            // All saved bodies go into one element. Its surface area feeds
            // CalculateOutsideSurfaceArea before symbology is applied.
            this.CalculateOutsideSurfaceArea(gatheredTee.SurfaceArea);
           //-- Setting default type and symbology
            this.SetTypeAndSymbology(ref retVal, BMdGraphicsType.Solid);

            // Insulation is built only for a nonzero thickness, and a null result from
            // CreateInsulation is skipped. The returned list order is body, then insulation, end
            // preps and center lines.
            if (this._insulationThickness != 0)
            {
                List<ElementHolder> _insulation = CreateInsulation();
                if ((_insulation != null))
                {
                    retVal.AddRange(_insulation);
                }
            }

            // End preps and center lines are always appended. Center line creation reads port
            // locations that the Setup call above has just set.
            retVal.AddRange(CreateHvacEndPreps());

            retVal.AddRange(CreateCenterLine());

            return retVal;
        }

        public override List<ElementHolder> CreateInsulation()
        {
            // CreateInsulation does not call Setup itself. It relies on the fields and sizes left
            // by the Setup call in Create3DElements.
            List<ElementHolder> insulationHolders = new List<ElementHolder>();

            // 3DCOMPONENT gathered element cut at zero height
            BMechEndData _mainHeadData = new BMechEndData();
            // Every profile grows by twice the insulation thickness. For example, main width 20
            // with thickness 1 gives 22.
            _mainHeadData.Width = m_main_Width + _insulationThickness * 2;
            _mainHeadData.Depth = m_main_Height + _insulationThickness * 2;
            _mainHeadData.Shape = BMdEndShape.Round;

            BMechEndData _runHeadData = new BMechEndData();
            _runHeadData.Width = m_run_Width + _insulationThickness * 2;
            _runHeadData.Depth = m_run_Height + _insulationThickness * 2;
            _runHeadData.Shape = BMdEndShape.Round;

            BMGatheredElement gatheredTee = _app.CreateGatheredElement();

            //---- SAVE BODY INTO SET ---
            //-- Save body for run 
            gatheredTee.Cursor.Initialize();
            gatheredTee.Cursor.Location = DPoint3d.Zero;
            gatheredTee.AddSurface(_mainHeadData, _runHeadData, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, m_length);

            //-- Save cut body for run 
            gatheredTee.Cursor.Location = DPoint3d.Zero;
            gatheredTee.SaveBodySet(gatheredTee.Cursor.TranslatePointByDirection(gatheredTee.Cursor.Location, BMdCursorDirection.Right, _mainHeadData.Width / 2), 0);

            //-- Save body for branch 1
            BMechEndData _branch_1_HeadData_Cone = new BMechEndData();
            // The branch start profile carries both growths. Width 10, thickness 1 and cone offset
            // 2 give 10 + 2 + 4 = 16.
            _branch_1_HeadData_Cone.Width = m_branch1_Width + _insulationThickness * 2 + m_cone1_Offset * 2;
            _branch_1_HeadData_Cone.Depth = m_branch1_Height + _insulationThickness * 2 + m_cone1_Offset * 2;
            _branch_1_HeadData_Cone.Shape = BMdEndShape.Round;

            BMechEndData _branch_1_HeadData = new BMechEndData();
            _branch_1_HeadData.Width = m_branch1_Width + _insulationThickness * 2;
            _branch_1_HeadData.Depth = m_branch1_Height + _insulationThickness * 2;
            _branch_1_HeadData.Shape = BMdEndShape.Round;

            gatheredTee.Cursor.Initialize();
            gatheredTee.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(m_branch1_Angle));
            gatheredTee.Cursor.Location = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);

            gatheredTee.AddSurface(_branch_1_HeadData_Cone, _branch_1_HeadData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.Undefined, m_branch1_Length);
            gatheredTee.SaveBodySet(gatheredTee.Cursor.Location, 0);

            //-- Save body for branch 2
            BMechEndData _branch_2_HeadData_Cut = new BMechEndData();
            _branch_2_HeadData_Cut.Width = m_branch2_Width + _insulationThickness * 2 + m_cone2_Offset * 2;
            _branch_2_HeadData_Cut.Depth = m_branch2_Height + _insulationThickness * 2 + m_cone2_Offset * 2;
            _branch_2_HeadData_Cut.Shape = BMdEndShape.Round;

            BMechEndData _branch_2_HeadData = new BMechEndData();
            _branch_2_HeadData.Width = m_branch2_Width + _insulationThickness * 2;
            _branch_2_HeadData.Depth = m_branch2_Height + _insulationThickness * 2;
            _branch_2_HeadData.Shape = BMdEndShape.Round;

            gatheredTee.Cursor.Initialize();
            gatheredTee.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(-m_branch2_Angle));
            gatheredTee.Cursor.Location = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);

            gatheredTee.AddSurface(_branch_2_HeadData_Cut, _branch_2_HeadData, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.Undefined, m_branch2_Length);
            gatheredTee.SaveBodySet(gatheredTee.Cursor.Location, 0);

            //-- Save hvac part
            insulationHolders.Add(gatheredTee.Create());
            if (insulationHolders != null)
            {
                // The insulation solid is tagged as secondary geometry, so it is styled apart from
                // the Solid body.
                this.SetTypeAndSymbology(ref insulationHolders, BMdGraphicsType.SecondaryGeometry);
            }

            return insulationHolders;
        }
        
        /// <summary>
        /// Create center lines of HvacReducerCross
        /// </summary>
        /// <returns>
        /// List of lines created from center line
        /// </returns>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLines = new List<ElementHolder>();
            // The first center line joins the main port to the run port along the run axis. It
            // reads the port fields, so Setup must already have located them.
            centerLines.Add(_app.CreateLineElement(this.mainPort.Location, this.runPort.Location));

            DPoint3d _offset = DPoint3d.FromXYZ(m_branch1_Offset, 0.0, 0.0);
            // A negative offset would start the branch center line behind the main end. The start
            // is moved to where the branch axis crosses X = 0, at Z = offset * tan(angle). For
            // example, offset -2 and 45 degrees give (0, 0, -2), which lies on the axis toward
            // branch port 1.
            if (m_branch1_Offset < 0)
            {
                double Tan_Ang = Math.Tan(m_branch1_Angle * Math.PI / 180.0);
                _offset = DPoint3d.FromXYZ(0, 0, m_branch1_Offset * Tan_Ang);
            }

            centerLines.Add(_app.CreateLineElement(_offset, branchPort1.Location));

            if (m_branch2_Offset < 0)
            {
                double Tan_Ang = Math.Tan(m_branch2_Angle * Math.PI / 180.0);
                // Branch 2 goes to +Z, so the sign flips: offset -2 at 45 degrees gives (0, 0, 2).
                // The else branch resets the start point because it still holds branch 1's value.
                _offset = DPoint3d.FromXYZ(0, 0, - m_branch2_Offset * Tan_Ang);
            }
            else
            {
                _offset = DPoint3d.FromXYZ(m_branch2_Offset, 0.0, 0.0);
            }
            centerLines.Add(_app.CreateLineElement(_offset, this.branchPort2.Location));

            //--Setting default type and symbology
            if (centerLines != null)
            {
                // The center lines are tagged as construction geometry.
                this.SetTypeAndSymbology(ref centerLines, BMdGraphicsType.Construction);
            }

            return centerLines;
        }
        
       /// <summary>
       /// Runs one repair pass for branch 1 and returns true as soon as a repair needs another
       /// pass. It returns false when this pass found nothing more to change. The flags are set,
       /// never cleared, so setFittingDefaults can see which properties changed over all passes.
       /// br_OffsetUp also acts as a guard: after one upward offset move, an overrun lengthens the
       /// run instead. Geometry is tested in the XZ plane with the branch on the -Z side.
       /// </summary>
       private bool checkBranch1(ref bool br_OffsetLow, ref bool br_OffsetUp, ref bool br_Cone, ref bool br_Length, ref bool cr_Length)
       {
            double h1 = 0;
            double h2 = 0;
            double MainHalfHeight1 = 2;
            double CheckLengt1 = 0;
            double OffsetLow1 = 0;
            double OffsetUp1 = 0;
            double LengthDiference = 0;

            // Using 90 minus the angle gives Sin1 = cos(angle), Cos1 = sin(angle) and Tan1 =
            // cot(angle). At 90 degrees, Cos1 = 1 and Tan1 = 0.
            double Sin1 = Math.Sin(Angle.DegreesToRadians(90 - m_branch1_Angle));
            double Cos1 = Math.Cos(Angle.DegreesToRadians(90 - m_branch1_Angle));
            // Because the angle is clamped to 30..90, Cos1 stays between 0.5 and 1. The
            // LengthDiference pad added to each repair is therefore 0.1/Cos1: 0.2 at 30 degrees,
            // and none at exactly 90 degrees, where Cos1 is exactly 1.
            double Tan1 = Math.Tan(Angle.DegreesToRadians(90 - m_branch1_Angle));

            //-- Adjustment for rounding in element generation
            if (Cos1 < 1)
                LengthDiference = 0.1 / Cos1;

            //-- Check if Length is largest Height
            MainHalfHeight1 = m_branch1_Height;
            // The run is never left shorter than the branch height.
            if (m_length < MainHalfHeight1)
            {
                m_length = MainHalfHeight1;
                cr_Length = true;
            }

            //-- Check if Offset is under main offset

            if (m_branch1_Offset < 0)
            {
                // A negative offset may go no further than the point where the branch reaches the
                // main end face. For example, main height 20 at 30 degrees gives h1 = 10/0.5 = 20,
                // so the offset cannot drop below -20.
                h1 = (m_main_Height * 0.5) / Cos1;

                if ((m_branch1_Offset + h1) < 0)
                {
                    m_branch1_Offset = -h1;
                    br_OffsetLow = true;
                }
                else
                {
                    h1 = 0;

                }

            }

            //-- Check if Branche Lenght is bigger than minimal
            CheckLengt1 = (m_branch1_Height * 0.5) * Tan1 + (m_run_Height * 0.5)/Cos1;
            // Minimum branch length is (branch height/2)*cot(angle) + (run height/2)/sin(angle).
            // At 90 degrees with run height 10, that is 5, which keeps the port outside the run
            // body.
            if (m_branch1_Length < CheckLengt1)
            {
                m_branch1_Length = CheckLengt1 + LengthDiference;
                br_Length = true;
            }

            //-- Check parameters with Cone
            if (m_cone1_Angle > 0.001)
            {
                //-- Calculate max Cone_Offsett 
                h1 = m_main_Height - (((m_main_Height - m_run_Height) / m_length) * m_branch1_Offset);
                // h1 on the line above is the run height at the branch offset, interpolated from
                // main height at X = 0 to run height at X = m_length. The cone offset follows from
                // the half-angle: length 10 with a 20 degree cone gives 10 * tan(10°) ≈ 1.76.
                m_cone1_Offset = m_branch1_Length * Math.Tan(Angle.DegreesToRadians(m_cone1_Angle * 0.5));

                // The flare may use at most half of the local run height left over after the
                // branch's projected height. Beyond that it is capped, and never below 0.
                h2 = (h1 - (m_branch1_Height * Sin1)) / 2;
                if (m_cone1_Offset > h2)
                {
                    m_cone1_Offset = h2;
                    if (m_cone1_Offset < 0) m_cone1_Offset = 0;
                    // After capping, the cone angle is recomputed to fit. An offset of 1 over
                    // length 10 gives 2 * atan(0.1) ≈ 11.42 degrees. Values under 0.0001 become 0.
                    m_cone1_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone1_Offset, m_branch1_Length)) * 2;
                    if (m_cone1_Angle < 0.0001) m_cone1_Angle = 0;
                    br_Cone = true;
                }
            }

            ////-----------------------------------------
            ////-- Check bilance
            //-----------------------------------------

            //-- Calculate Absolute coordinates 
            //-- Calculate Src_YMax
            double Src_YMax = m_length * 0.5 + (m_main_Height - m_run_Height) * 0.5;

            // Diff is the change in half-height per unit of run length. Src_YMax sets how far the
            // run's lower edge line is extended past each end, so intersections just outside the
            // run are still found. Src_p1 extends the taper backwards past the main end.
            double Diff = (m_main_Height - m_run_Height) * 0.5 / m_length;
            double Pos_X;
            double Pos_Z;

            Pos_X = -Src_YMax;
            Pos_Z = -(m_main_Height * 0.5 + Diff * Src_YMax);

            DPoint3d Src_p1 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_length + Src_YMax;
            Pos_Z = Pos_Z + Diff * (m_length + 2 * Src_YMax);
            Pos_Z = -(m_run_Height * 0.5 - Diff * Src_YMax);

            // Src_p2 lies on the same taper line continued past the run end. Src_p1 to Src_p2 is
            // therefore the lower wall of the run body, extended beyond both ends.
            DPoint3d Src_p2 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            // Brn_p1 and Brn_p2 trace the branch edge on the main side, starting at the flared
            // half-size and ending at the nominal half-size at the branch end.
            Pos_X = m_branch1_Offset - (m_branch1_Height * 0.5 + m_cone1_Offset) * Cos1;
            Pos_Z = -(m_branch1_Height * 0.5 + m_cone1_Offset) * Sin1;

            DPoint3d Brn_p1 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            // The branch end is found by moving along the branch axis (Sin1, -Cos1) by the branch
            // length, then half the branch height sideways.
            Pos_X = m_branch1_Offset + m_branch1_Length * Sin1 - (m_branch1_Height * 0.5) * Cos1;
            Pos_Z = -m_branch1_Length * Cos1 - (m_branch1_Height * 0.5) * Sin1;

            DPoint3d Brn_p2 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            // Brn_p3 and Brn_p4 trace the opposite edge, on the run-end side, built the same way
            // with the sideways offset reversed.
            Pos_X = m_branch1_Offset + (m_branch1_Height * 0.5 + m_cone1_Offset) * Cos1;
            Pos_Z = (m_branch1_Height * 0.5 + m_cone1_Offset) * Sin1;

            DPoint3d Brn_p3 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_branch1_Offset + m_branch1_Length * Sin1 + (m_branch1_Height * 0.5) * Cos1;
            Pos_Z = -m_branch1_Length * Cos1 + (m_branch1_Height * 0.5) * Sin1;

            DPoint3d Brn_p4 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            //-- Check branch cross 1--

            DPoint3d ipoint = new DPoint3d();

            // The edge lines are created only for testing intersections; none of them is returned
            // from this method.
            ElementHolder[] tmp_lines = {_app.CreateLineElement(Src_p1, Src_p2),
                                        _app.CreateLineElement(Brn_p1, Brn_p2)};


            // A return of 0 is treated as a found intersection, with its point written to ipoint.
            if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
            {
                // The main-side edge meets the run wall at or behind the main end, so the offset
                // is pushed forward. For example, a hit at X = -3 with no taper (Diff 0) moves
                // offset 0 to 3 plus the pad.
                if (ipoint.X <= 0)
                {
                    double a1 = (m_branch1_Angle - m_cone1_Angle * 0.5) * Math.PI / 180;
                    OffsetLow1 = m_branch1_Offset + Math.Abs(ipoint.X) + ((Diff * Math.Abs(ipoint.X)) / Math.Tan(a1));
                    m_branch1_Offset = OffsetLow1 + LengthDiference;
                    br_OffsetLow = true;
                    return true;
                }
            }
            else
            {
                // With no intersection, the lowest offset is the one where the edge just clears
                // the main end. At 90 degrees with branch height 8, that is 4 - 0 = 4.
                OffsetLow1 = m_branch1_Height * 0.5 / Cos1 - (m_main_Height * 0.5) * Tan1;

                //--- Repair OffsetLow
                if (m_branch1_Offset < OffsetLow1)
                {
                    m_branch1_Offset = OffsetLow1 + LengthDiference;
                    br_OffsetLow = true;
                    return true;
                }

                //--- Repair minimal length of branch 1
                tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
                // The run-end edge is tested against the run wall. The distance to the hit,
                // reduced by cos(cone/2) to measure along the axis, is the branch length needed to
                // clear the wall.
                if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
                {
                    h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone1_Angle * 0.5 * Math.PI / 180);
                    if (h1 > m_branch1_Length)
                    {
                        m_branch1_Length = h1 + LengthDiference;
                        br_Length = true;
                        return true;
                    }
                }
            }

            //-- Check branch cross 2--
            tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
            // The run-end edge is checked against the wall again, now also against the run end.
            // This check runs as well when the first intersection fell inside the run.
            if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
            {
                // The run-end edge hits the run wall past the run port, at h1 beyond the end.
                if (ipoint.X >= m_length)
                {
                    //-- Repair OffsetUp
                    double a1 = (m_branch1_Angle + m_cone1_Angle * 0.5) * Math.PI / 180;
                    h1 = ipoint.X - m_length;

                    // The first time this happens, the offset is pulled back by the overrun, with
                    // the taper's share added. On later passes br_OffsetUp is already set, so any
                    // remaining overrun lengthens the run to the hit point instead.
                    if (!br_OffsetUp)
                    {
                        OffsetUp1 = m_branch1_Offset - h1 - (Diff * h1) / Math.Tan(a1);
                        m_branch1_Offset = OffsetUp1 - LengthDiference;
                        br_OffsetUp = true;
                        return true;
                    }
                    else
                    {
                        if (h1 > 0)
                        {
                            m_length = ipoint.X + LengthDiference;
                            cr_Length = true;
                            return true;
                        }
                    }
                }

                // Even after no end overrun, the branch is lengthened if the run-end edge reaches
                // the wall further out than the current length.
                h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone1_Angle * 0.5 * Math.PI / 180);
                if (h1 > m_branch1_Length)
                {
                    m_branch1_Length = h1 + LengthDiference;
                    br_Length = true;
                    return true;
                }
            }
            else
            {

                // With no intersection, the highest offset is the one where the edge just clears
                // the run end. For example, length 30 at 90 degrees with branch height 8 gives 30
                // - 4 = 26.
                OffsetUp1 = m_length - m_branch1_Height * 0.5 / Cos1 - (m_main_Height * 0.5) * Tan1;

                //--- Repair OffsetUp
                if (m_branch1_Offset > OffsetUp1 && !br_OffsetUp)
                {
                    m_branch1_Offset = OffsetUp1 - LengthDiference;
                    br_OffsetUp = true;
                    return true;
                }

                //--- Repair Length of branch

                h1 = Brn_p3.Distance(ref Brn_p4);
                // h2/h1 and MainHalfHeight1/h1 form the unit direction of the run-end edge. Brn_p4
                // is pushed one more branch length along it, so a wall hit just beyond the branch
                // end is still found.
                h2 = Brn_p4.X - Brn_p3.X;
                MainHalfHeight1 = Brn_p4.Z - Brn_p3.Z;

                Brn_p4.X = Brn_p4.X + (h2 / h1) * m_branch1_Length;
                Brn_p4.Z = Brn_p4.Z + (MainHalfHeight1 / h1) * m_branch1_Length;

                tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
                if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
                {
                    h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone1_Angle * 0.5 * Math.PI / 180);
                    if (m_branch1_Length < h1)
                    {
                        m_branch1_Length = h1 + LengthDiference;
                        br_Length = true;
                        return true;
                    }

                    // If the extended edge hits the wall beyond the run port, the run is
                    // lengthened to that point.
                    if (ipoint.X > m_length)
                    {
                        m_length = ipoint.X + LengthDiference;
                        cr_Length = true;
                        return true;
                    }

                }

                //-- Repair Length of branch

                CheckLengt1 = (m_branch1_Height * 0.5) * Tan1 + ((m_run_Height + m_main_Height) * 0.25) / Cos1;
                // The final minimum length uses the average of the run and main heights instead of
                // the run height alone. At 90 degrees with run height 10 and main height 20, that
                // is 7.5.
                if (m_branch1_Length < CheckLengt1)
                {
                    m_branch1_Length = CheckLengt1 + LengthDiference;
                    br_Length = true;
                    return true;
                }
            }

            // Nothing else needed repair, so the loop in setFittingDefaults stops.
            return false;
        }

        /// <summary>
        /// Repeats checkBranch1's repair pass with the branch 2 fields, returning true when another
        /// pass is needed. It tests the same -Z side construction, so branch 2 is checked as its
        /// reflection across the run axis. A change to m_length here can undo nothing branch 1
        /// relied on, because the length only grows.
        /// </summary>
        private bool checkBranch2(ref bool br_OffsetLow, ref bool br_OffsetUp, ref bool br_Cone, ref bool br_Length, ref bool cr_Length)
        {
            double h1 = 0;
            double h2 = 1;
            double MainHalfHeight1 = 2;
            double CheckLengt1 = 0;
            double OffsetLow1 = 0;
            double OffsetUp1 = 0;
            double LengthDiference = 0;

            double Sin1 = Math.Sin(Angle.DegreesToRadians(90 - m_branch2_Angle));
            double Cos1 = Math.Cos(Angle.DegreesToRadians(90 - m_branch2_Angle));
            double Tan1 = Math.Tan(Angle.DegreesToRadians(90 - m_branch2_Angle));

            //-- Adjustment for rounding in element generation
            if (Cos1 < 1)
                LengthDiference = 0.1 / Cos1;

            //-- Check if Length is largest Height
            MainHalfHeight1 = m_branch2_Height;
            if (m_length < MainHalfHeight1)
            {
                m_length = MainHalfHeight1;
                cr_Length = true;
            }

            //-- Check if Offset is under main offset

            if (m_branch2_Offset < 0)
            {
                h1 = (m_main_Height * 0.5) / Cos1;

                if ((m_branch2_Offset + h1) < 0)
                {
                    m_branch2_Offset = -h1;
                    br_OffsetLow = true;
                }
                else
                {
                    h1 = 0;

                }

            }

            //-- Check if Branche Lenght is bigger than minimal
            CheckLengt1 = (m_branch2_Height * 0.5) * Tan1 + (m_run_Height * 0.5) / Cos1;
            if (m_branch2_Length < CheckLengt1)
            {
                m_branch2_Length = CheckLengt1 + LengthDiference;
                br_Length = true;
            }

            //-- Check parameters with Cone
            if (m_cone2_Angle > 0.001)
            {
                //-- Calculate max Cone_Offsett 
                h1 = m_main_Height - (((m_main_Height - m_run_Height) / m_length) * m_branch2_Offset);
                // The branch 2 cone offset is found and capped exactly as for branch 1, using
                // branch 2's local run height and projected height.
                m_cone2_Offset = m_branch2_Length * Math.Tan(Angle.DegreesToRadians(m_cone2_Angle * 0.5));

                h2 = (h1 - (m_branch2_Height * Sin1)) / 2;
                if (m_cone2_Offset > h2)
                {
                    m_cone2_Offset = h2;
                    if (m_cone2_Offset < 0) m_cone2_Offset = 0;
                    m_cone2_Angle = Angle.RadiansToDegrees(Math.Atan2(m_cone2_Offset, m_branch2_Length)) * 2;
                    if (m_cone2_Angle < 0.0001) m_cone2_Angle = 0;
                    br_Cone = true;
                }
            }

            ////-----------------------------------------
            ////-- Check bilance
            //-----------------------------------------

            //-- Calculate Absolute coordinates 
            //-- Calculate Src_YMax
            double Src_YMax = m_length * 0.5 + (m_main_Height - m_run_Height) * 0.5;

            double Diff = (m_main_Height - m_run_Height) * 0.5 / m_length;
            double Pos_X;
            double Pos_Z;

            Pos_X = -Src_YMax;
            Pos_Z = -(m_main_Height * 0.5 + Diff * Src_YMax);

            DPoint3d Src_p1 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_length + Src_YMax;
            Pos_Z = Pos_Z + Diff * (m_length + 2 * Src_YMax);
            Pos_Z = -(m_run_Height * 0.5 - Diff * Src_YMax);

            DPoint3d Src_p2 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            // These edge points mirror branch 1's in the -Z frame: p1 to p2 is the main-side edge,
            // p3 to p4 the run-end edge.
            Pos_X = m_branch2_Offset - (m_branch2_Height * 0.5 + m_cone2_Offset) * Cos1;
            Pos_Z = -(m_branch2_Height * 0.5 + m_cone2_Offset) * Sin1;

            DPoint3d Brn_p1 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_branch2_Offset + m_branch2_Length * Sin1 - (m_branch2_Height * 0.5) * Cos1;
            Pos_Z = -m_branch2_Length * Cos1 - (m_branch2_Height * 0.5) * Sin1;

            DPoint3d Brn_p2 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_branch2_Offset + (m_branch2_Height * 0.5 + m_cone2_Offset) * Cos1;
            Pos_Z = (m_branch2_Height * 0.5 + m_cone2_Offset) * Sin1;

            DPoint3d Brn_p3 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            Pos_X = m_branch2_Offset + m_branch2_Length * Sin1 + (m_branch2_Height * 0.5) * Cos1;
            Pos_Z = -m_branch2_Length * Cos1 + (m_branch2_Height * 0.5) * Sin1;

            DPoint3d Brn_p4 = DPoint3d.FromXYZ(Pos_X, 0, Pos_Z);

            //-- Check branch cross 1--

            DPoint3d ipoint = new DPoint3d();

            ElementHolder[] tmp_lines = {_app.CreateLineElement(Src_p1, Src_p2),
                                        _app.CreateLineElement(Brn_p1, Brn_p2)};


            // A hit at or behind the main end pushes the branch 2 offset forward, just as for
            // branch 1.
            if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
            {
                if (ipoint.X <= 0)
                {
                    double a1 = (m_branch2_Angle - m_cone2_Angle * 0.5) * Math.PI / 180;
                    OffsetLow1 = m_branch2_Offset + Math.Abs(ipoint.X) + ((Diff * Math.Abs(ipoint.X)) / Math.Tan(a1));
                    m_branch2_Offset = OffsetLow1 + LengthDiference;
                    br_OffsetLow = true;
                    return true;
                }
            }
            else
            {
                OffsetLow1 = m_branch2_Height * 0.5 / Cos1 - (m_main_Height * 0.5) * Tan1;

                //--- Repair OffsetLow
                if (m_branch2_Offset < OffsetLow1)
                {
                    m_branch2_Offset = OffsetLow1 + LengthDiference;
                    br_OffsetLow = true;
                    return true;
                }

                //--- Repair minimal length of branch 2
                tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
                if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
                {
                    h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone2_Angle * 0.5 * Math.PI / 180);
                    if (h1 > m_branch2_Length)
                    {
                        m_branch2_Length = h1 + LengthDiference;
                        br_Length = true;
                        return true;
                    }
                }
            }

            //-- Check branch cross 2--
            tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
            if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
            {
                if (ipoint.X >= m_length)
                {
                    //-- Repair OffsetUp
                    double a1 = (m_branch2_Angle + m_cone2_Angle * 0.5) * Math.PI / 180;
                    h1 = ipoint.X - m_length;

                    if (!br_OffsetUp)
                    {
                        // The first end overrun pulls the branch 2 offset back. Later overruns
                        // lengthen the run through the guard in the else branch.
                        OffsetUp1 = m_branch2_Offset - h1 - (Diff * h1) / Math.Tan(a1);
                        m_branch2_Offset = OffsetUp1 - LengthDiference;
                        br_OffsetUp = true;
                        return true;
                    }
                    else
                    {
                        if (h1 > 0)
                        {
                            m_length = ipoint.X + LengthDiference;
                            cr_Length = true;
                            return true;
                        }
                    }
                }

                h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone2_Angle * 0.5 * Math.PI / 180);
                if (h1 > m_branch2_Length)
                {
                    m_branch2_Length = h1 + LengthDiference;
                    br_Length = true;
                    return true;
                }
            }
            else
            {

                // This is the highest branch 2 offset that clears the run end. As for branch 1, it
                // applies only while no upward move has been made yet.
                OffsetUp1 = m_length - m_branch2_Height * 0.5 / Cos1 - (m_main_Height * 0.5) * Tan1;

                //--- Repair OffsetUp
                if (m_branch2_Offset > OffsetUp1 && !br_OffsetUp)
                {
                    m_branch2_Offset = OffsetUp1 - LengthDiference;
                    br_OffsetUp = true;
                    return true;
                }

                //--- Repair Length of branch

                h1 = Brn_p3.Distance(ref Brn_p4);
                h2 = Brn_p4.X - Brn_p3.X;
                MainHalfHeight1 = Brn_p4.Z - Brn_p3.Z;

                Brn_p4.X = Brn_p4.X + (h2 / h1) * m_branch2_Length;
                Brn_p4.Z = Brn_p4.Z + (MainHalfHeight1 / h1) * m_branch2_Length;

                tmp_lines[1] = _app.CreateLineElement(Brn_p3, Brn_p4);
                if (_app.PathIntersect(ref ipoint, tmp_lines[0], tmp_lines[1], 5) == 0)
                {
                    h1 = Brn_p3.Distance(ref ipoint) * Math.Cos(m_cone2_Angle * 0.5 * Math.PI / 180);
                    if (m_branch2_Length < h1)
                    {
                        m_branch2_Length = h1 + LengthDiference;
                        br_Length = true;
                        return true;
                    }

                    if (ipoint.X > m_length)
                    {
                        m_length = ipoint.X + LengthDiference;
                        cr_Length = true;
                        return true;
                    }

                }

                //-- Repair Length of branch

                CheckLengt1 = (m_branch2_Height * 0.5) * Tan1 + ((m_run_Height + m_main_Height) * 0.25) / Cos1;
                if (m_branch2_Length < CheckLengt1)
                {
                    m_branch2_Length = CheckLengt1 + LengthDiference;
                    br_Length = true;
                    return true;
                }
            }


            // No further branch 2 repair was needed in this pass.
            return false;
        }


        /// <summary>
        /// Loads every fitting parameter from the property object and clamps the basic sizes and
        /// angles. It then runs the iterative branch checks and writes each adjusted value back, so
        /// the stored properties match the geometry Setup and Create3DElements will build. Branch 1
        /// is resolved fully before branch 2, so branch 2 sees any run length branch 1 added.
        /// </summary>
        public void setFittingDefaults()
        {
            // 1.0 is the lowest width or height accepted for any profile. Branch angles are kept
            // within 30..90 degrees.
            double Min_Height = 1.0;
            double Min_Angle = 30;
            double Max_Angle = 90;

            //---------------------------------------

            //-- List of parameters we use 
            //-- m_main_Height, m_main_Width
            //-- m_run_Height, m_run_Width
            //-- m_length
            //-- m_branch1_Angle
            //-- m_branch1_Height, m_branch1_Width
            //-- m_branch1_Offset
            //-- m_branch1_Length
            //-- m_cone1_Angle
            //-- m_branch2_Angle
            //-- m_branch2_Height, m_branch2_Width
            //-- m_branch2_Offset
            //-- m_branch2_Length
            //-- m_cone2_Angle
            //-- m_cone1_Offset
            //-- m_cone2_Offset

            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");

            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");

            m_length = _bmECObject.GetDoubleValue("LENGTH");

            m_branch1_Angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            m_branch1_Height = _bmECObject.GetDoubleValue("BRANCH1_HEIGHT");
            m_branch1_Width = _bmECObject.GetDoubleValue("BRANCH1_WIDTH");
            m_branch1_Offset = _bmECObject.GetDoubleValue("BRANCH1_OFFSET");
            m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            m_cone1_Angle = _bmECObject.GetDoubleValue("CONE1_ANGLE");

            m_branch2_Angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            m_branch2_Height = _bmECObject.GetDoubleValue("BRANCH2_HEIGHT");
            m_branch2_Width = _bmECObject.GetDoubleValue("BRANCH2_WIDTH");
            m_branch2_Offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
            m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");

            m_cone2_Angle = _bmECObject.GetDoubleValue("CONE2_ANGLE");

            // Cone offsets are not stored properties. They start at 0 and are set only by the
            // branch checks when a cone angle is present.
            m_cone1_Offset = 0;
            m_cone2_Offset = 0;

            //------------
            //-- Basic --
            //------------

            //-- Check basic limits

            if (m_main_Width < Min_Height)
            {
                // Each clamp also updates the property, so the stored object never keeps a value
                // the geometry did not use.
                m_main_Width = Min_Height;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            if (m_main_Height < Min_Height)
            {
                m_main_Height = Min_Height;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            // Height and width are kept apart: nearly equal values move height 0.001 below width.
            // For example, 20 by 20 becomes height 19.999.
            if (Math.Abs(m_main_Height - m_main_Width) < 0.001)
            {
                m_main_Height = m_main_Width - 0.001;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }


            if (m_run_Width < Min_Height)
            {
                m_run_Width = Min_Height;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }


            // The run profile may not exceed the main profile in width or height, which keeps the
            // body tapering one way, from main to run.
            if (m_run_Width > m_main_Width)
            {
                m_run_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            if (m_run_Height < Min_Height)
            {
                m_run_Height = Min_Height;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            if (m_run_Height > m_main_Height)
            {
                m_run_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            if (Math.Abs(m_run_Height - m_run_Width) < 0.001)
            {
                m_run_Height = m_run_Width - 0.001;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }


            // The run is made to share the main profile's wider-or-taller sense. For example, main
            // 20 wide by 10 high with run 8 by 12 sets run height to 7.999.
            if (m_main_Width > m_main_Height && m_run_Width < m_run_Height)
            {
                m_run_Height = m_run_Width - 0.001;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            if (m_main_Width < m_main_Height && m_run_Width > m_run_Height)
            {
                m_run_Height = m_run_Width + 0.001;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            //-------------
            //-- BRANCH1 --
            //-------------

            //-- Basic branch parameters 


            if (m_branch1_Height < Min_Height)
            {
                m_branch1_Height = Min_Height;
                _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
            }

            // Each branch must fit within the run profile: height no more than run height, and
            // width no more than run width.
            if (m_branch1_Height > m_run_Height)
            {
                m_branch1_Height = m_run_Height;
                _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
            }

            if (m_branch1_Width < Min_Height)
            {
                m_branch1_Width = Min_Height;
                _bmECObject.SetDoubleValue("BRANCH1_WIDTH", m_branch1_Width);
            }

            if (m_branch1_Width > m_run_Width)
            {
                m_branch1_Width = m_run_Width;
                _bmECObject.SetDoubleValue("BRANCH1_WIDTH", m_branch1_Width);
            }

            if (Math.Abs(m_branch1_Height - m_branch1_Width) < 0.001)
            {
                m_branch1_Height = m_branch1_Width - 0.001;
                _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", m_branch1_Height);
            }

            // The angle clamp keeps every check's trig in range: at 30 to 90 degrees, Cos1 stays
            // between 0.5 and 1, so divisions by it remain bounded.
            if (m_branch1_Angle < Min_Angle)
            {
                m_branch1_Angle = Min_Angle;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
            }
            if (m_branch1_Angle > Max_Angle)
            {
                m_branch1_Angle = Max_Angle;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_branch1_Angle);
            }
            // Cone angles are limited to 0..45 degrees before the checks may reduce them further.
            if (m_cone1_Angle > 45)
            {
                m_cone1_Angle = 45;
                _bmECObject.SetDoubleValue("CONE1_ANGLE", m_cone1_Angle);
            }

            if (m_cone1_Angle < 0)
            {
                m_cone1_Angle = 0;
                _bmECObject.SetDoubleValue("CONE1_ANGLE", m_cone1_Angle);
            }

            //-------------
            //-- BRANCH2 --
            //-------------

            //-- Basic branch parameters 


            if (m_branch2_Height < Min_Height)
            {
                m_branch2_Height = Min_Height;
                _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
            }

            if (m_branch2_Height > m_run_Height)
            {
                m_branch2_Height = m_run_Height;
                _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
            }

            if (m_branch2_Width < Min_Height)
            {
                m_branch2_Width = Min_Height;
                _bmECObject.SetDoubleValue("BRANCH2_WIDTH", m_branch2_Width);
            }

            if (m_branch2_Width > m_run_Width)
            {
                m_branch2_Width = m_run_Width;
                _bmECObject.SetDoubleValue("BRANCH2_WIDTH", m_branch2_Width);
            }

            if (Math.Abs(m_branch2_Height - m_branch2_Width) < 0.001)
            {
                m_branch2_Height = m_branch2_Width - 0.001;
                _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", m_branch2_Height);
            }

            if (m_branch2_Angle < Min_Angle)
            {
                m_branch2_Angle = Min_Angle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
            }
            if (m_branch2_Angle > Max_Angle)
            {
                m_branch2_Angle = Max_Angle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_branch2_Angle);
            }
            if (m_cone2_Angle > 45)
            {
                m_cone2_Angle = 45;
                _bmECObject.SetDoubleValue("CONE2_ANGLE", m_cone2_Angle);
            }

            if (m_cone2_Angle < 0)
            {
                m_cone2_Angle = 0;
                _bmECObject.SetDoubleValue("CONE2_ANGLE", m_cone2_Angle);
            }

            bool br_Length = false;
            bool br_Cone = false;
            bool br_OffsetLow = false;
            bool br_OffsetUp = false;
            bool cr_Length = false;

            // At most six repair passes are made. Each pass applies at most one returning repair
            // and stops early once a pass changes nothing. The flags accumulate over the passes.
            for (int i = 0; i < 6; i++)
            {
                if (!this.checkBranch1(ref br_OffsetLow, ref br_OffsetUp, ref br_Cone, ref br_Length, ref cr_Length)) break;
            }

            // Only the properties a repair flagged are written back, each once, after the loop
            // ends.
            if (br_Length)
            {
                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            }

            if (br_OffsetLow || br_OffsetUp)
            {
                _bmECObject.SetDoubleValue("BRANCH1_OFFSET", m_branch1_Offset);
            }

            if (br_Cone)
            {
                _bmECObject.SetDoubleValue("CONE1_ANGLE", m_cone1_Angle);
            }

            // The run length may be written here and again after branch 2 if that check lengthens
            // it further.
            if (cr_Length)
            {
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            //-- For Branch 2

            br_Length = false;
            // The flags are cleared so that only branch 2 repairs are written to the branch 2
            // properties.
            br_Cone = false;
            br_OffsetLow = false;
            br_OffsetUp = false;
            cr_Length = false;

            // Branch 2 gets the same six-pass limit and starts from the run length branch 1 may
            // already have increased.
            for (int i = 0; i < 6; i++)
            {
                if (!this.checkBranch2(ref br_OffsetLow, ref br_OffsetUp, ref br_Cone, ref br_Length, ref cr_Length)) break;
            }

            if (br_Length)
            {
                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
            }

            if (br_OffsetLow || br_OffsetUp)
            {
                _bmECObject.SetDoubleValue("BRANCH2_OFFSET", m_branch2_Offset);
            }

            if (br_Cone)
            {
                _bmECObject.SetDoubleValue("CONE2_ANGLE", m_cone2_Angle);
            }

            // A run length changed during the branch 2 passes overwrites the value written after
            // branch 1.
            if (cr_Length)
            {
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }


            return;
        }

    }
}
