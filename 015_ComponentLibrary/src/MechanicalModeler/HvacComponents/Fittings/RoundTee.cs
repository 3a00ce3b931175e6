/*
 * Builds a round duct tee with main, run and branch ports. It reads the tee's sizes from the
 * component's property object, forces them into buildable limits, places the ports and placement
 * points, and produces body, insulation and center-line graphics. Setup is the entry point for
 * geometry: it reloads and clamps every dimension through setFittingDefaults before positioning
 * the ports, and Create3DElements calls it first. The m_ fields cache the property values for all
 * methods, and corrected property values are written back so that the stored properties and the
 * geometry agree. CheckInsulationThickness and the double-wall recalculation can further change
 * the length, branch length and offset.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    
    /// <summary>
    /// The tee's main end sits at the origin facing -X and its run end at (length, 0, 0) facing +X.
    /// The branch leaves the main axis at the branch offset, tilted by the angle about Y. Every
    /// drawing method reads the cached fields and port objects that Setup fills, so Setup must run
    /// first.
    /// </summary>
    public class RoundTee : HvacComponent
    {
        #region Define

        // Local variable definititions. They make the code a little more readable
        bool m_initialized;
        /// <summary>
        /// Cached copies of the MAIN_DIAMETER, RUN_DIAMETER, BRANCH_DIAMETER, LENGTH, ANGLE
        /// (degrees), BRANCH_OFFSET, BRANCH_LENGTH and TAPER_LENGTH properties. setFittingDefaults
        /// reloads them on each Setup, so a direct edit to one of them lasts only until the next
        /// Setup.
        /// </summary>
        double m_main_Diameter;
        double m_run_Diameter;
        double m_branch_Diameter;
        double m_length;
        double m_angle;
        double m_branch_Offset;
        double m_branch_Length;
        /// <summary>
        /// Depth of the rectangular boot profile. It is zero unless the branch type is BOOT_TAP,
        /// where it becomes branch diameter plus branch length.
        /// </summary>
        double m_branch_Width;
        bool m_branch_Type_Boot;
        double m_taper_Length;
        /// <summary>
        /// Lengths of the transition sections at the main and run ends. They are derived from
        /// diameter differences in setFittingDefaults, not read from properties, and a value of
        /// 0.001 or less means no transition is drawn.
        /// </summary>
        double m_main_Reducing_Length;
        double m_run_Reducing_Length;
        /// <summary>
        /// Set only for BULLHEAD_TAP. The straight body then uses the branch diameter, and both
        /// ends reduce from it.
        /// </summary>
        bool m_typeBullHeadReducingTee;

        /// <summary>
        /// These port objects are also held in _ports. Setup rebinds them by index, so the
        /// constructor's add order (main, run, branch) must match indices 0, 1 and 2.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort;

        #endregion

        #region RoundTee Constructor
        public RoundTee()
            : base()
        {
            _discipline = (ushort)BMdDiscipline.BMdDiscRound;

            // Let's add some ports...
            this.mainPort = new RoundGasPort();
            // IDs 1 to 3 and the names identify each end. Location, direction, orientation and
            // diameter are filled in later by Setup.
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort = new RoundGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this.branchPort = new RoundGasPort();
            this.branchPort.ID = 3;
            this.branchPort.Name = "BRANCH_PORT";

            // And add them to our list of ports...
            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
            this._ports.Add(this.branchPort);
        }
        #endregion

        #region Setup

        /// <summary>
        /// Recomputes all port and placement geometry from the current property values. It runs
        /// base.Setup, rebinds the port fields from _ports, refreshes and clamps every dimension
        /// through setFittingDefaults, then positions the three ports and rebuilds the placement
        /// point list. Each call redoes the whole computation, and Create3DElements calls it every
        /// time.
        /// </summary>
        public override void Setup()
        {
            // The flag is only set here. Every call, first or not, goes on through the full
            // recomputation below.
            if (this.m_initialized == false)
            {
                // one time initialization...
                // because all the other methods will call this Setup, but we only want the setup done once...

                m_initialized = true;
            }

            base.Setup();

            // When _ports does not hold exactly three entries, the run and branch fields keep
            // whatever ports they referenced before. An entry that is not a RoundGasPort makes the
            // field null, and the null checks below then skip that port.
            this.mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count == 3)
            {
                this.runPort = _ports[1] as RoundGasPort;
                this.branchPort = _ports[2] as RoundGasPort;
            }
            // Use ECObject values to set local variables as well as set defaults if values are under the min size
            setFittingDefaults();

            // Main end at the origin, pointing back along -X, with +Z as its orientation vector.
            if (this.mainPort != null)
            {
                this.mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                this.mainPort.Orientation = DVector3d.FromXYZ(0.0, 0, 1.0);
                this.mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                this.mainPort.Diameter = m_main_Diameter;
            }

            if (this.runPort != null)
            {
                // The run end sits at the far end of the straight body. For example, LENGTH 30
                // puts it at (30, 0, 0), pointing along +X.
                this.runPort.Location = DPoint3d.FromXYZ(m_length, 0.0, 0.0);
                this.runPort.Orientation = DVector3d.FromXYZ(0.0, 0, 1.0);
                this.runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                this.runPort.Diameter = m_run_Diameter;
            }


            // Set up cursor to get Branch port location... 
            double angle = (m_angle * Math.PI) / 180.0;
            // ANGLE is stored in degrees, so it is converted to radians for the trigonometry and
            // for the cursor rotation.
            double cosAng = Math.Cos(angle);
            double sinAng = Math.Sin(angle);
            // Create tee cursor
            BMCursor cursor = new BMCursor();

            // Reorientate the cursor around y axis of menu cursor
            cursor.Rotate(BMdCursorDirection.BMdCursY, angle);
            // The cursor is rotated about its Y axis by the branch angle. The first and third
            // columns of its orientation become the branch port's direction and orientation, and
            // both are normalized before use.
            DVector3d xv, yv;
            DPoint3d pt1;
            xv = cursor.Orientation.GetColumn(0);
            yv = cursor.Orientation.GetColumn(2);

            yv.NormalizeInPlace();
            xv.NormalizeInPlace();
            //We need to define the location of the branch end of the tee, which is actually defined by the location of port 2 
            pt1 = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // The branch end lies one branch length along the tilted branch from the offset point
            // on the main axis. For example, offset 10, branch length 8 and angle 90 give (10, 0,
            // -8), since cos 90 is near zero; angle 45 gives about (15.66, 0, -5.66).
            pt1.X += m_branch_Offset + m_branch_Length * cosAng;
            pt1.Z -= m_branch_Length * sinAng;

            //Update coordinates for branch port
            if (this.branchPort != null)
            {
                this.branchPort.Location = pt1;
                this.branchPort.Orientation = yv;
                this.branchPort.Direction = xv;
                this.branchPort.Diameter = m_branch_Diameter;
            }

            // Recreate the placement state..
            this._placementPoints.Clear();

            // The placement list is rebuilt from scratch, with one port point each for main, run
            // and branch in that order. Null ports are skipped.
            if (this.mainPort != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(this.mainPort);
                placementPoint.IsPort = true;
                this._placementPoints.Add(placementPoint);
            }

            if (this.runPort != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(this.runPort);
                placementPoint.IsPort = true;
                this._placementPoints.Add(placementPoint);
            }

            if (this.branchPort != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(this.branchPort);
                placementPoint.IsPort = true;
                this._placementPoints.Add(placementPoint);
            }

            //We need to add a third PlacementPoint at mid point of branch - aka branch offset
            DPoint3d pt2 = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
            // A non-port point where the branch centerline meets the main axis, for example (10,
            // 0, 0) for offset 10. It is added after the port points.
            PlacementPoint placementPoint1 = new PlacementPoint(pt2);
            placementPoint1.IsPort = false;
            this._placementPoints.Add(placementPoint1);
        }

        #endregion

        #region Created3DElements

        /// <summary>
        /// Builds the duct body as one gathered element. The main/run straight and reducing
        /// sections come first and are saved as one body set; the branch is then saved as a second.
        /// Setup is called first so every cached value is fresh. Insulation follows when the
        /// thickness is non-zero and CheckInsulationThickness accepts the sizes, then end
        /// preparations, then center lines, in that order.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Cleared at the start of each build. This build's area is passed to
            // CalculateOutsideSurfaceArea below.
            surfaceArea = 0;
            List<ElementHolder> elementHolderList = new List<ElementHolder>();

            Setup();

            // Setup Dummy Data
            BMechEndData mainEnd = new BMechEndData();
            // Circular end profiles, one per port size, with width and depth both equal to the
            // diameter. They serve as the start and end shapes of the surfaces below.
            mainEnd.Width = m_main_Diameter;
            mainEnd.Depth = mainEnd.Width;
            mainEnd.Shape = BMdEndShape.RefShapeIsCircular;
            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Diameter;
            runEnd.Depth = runEnd.Width;
            runEnd.Shape = BMdEndShape.RefShapeIsCircular;
            BMechEndData branchEnd = new BMechEndData();
            branchEnd.Width = m_branch_Diameter;
            branchEnd.Depth = branchEnd.Width;
            branchEnd.Shape = BMdEndShape.RefShapeIsCircular;

            // Gathered Element for Main and Run
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            //runEnd Reducing
            if (m_run_Reducing_Length > 0.001)
            {
                // The run-end transition starts at the length minus its own length. For example,
                // length 30 and run reducing length 4 place it at x = 26. It tapers from the main
                // diameter (the branch diameter for a bullhead) down to the run diameter.
                // Transitions of 0.001 or less are skipped.
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_length - m_run_Reducing_Length, 0, 0.0);

                if (m_typeBullHeadReducingTee)
                {
                    gatheredElement.AddSurface(branchEnd, runEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_run_Reducing_Length);
                }
                else
                {
                    gatheredElement.AddSurface(mainEnd, runEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_run_Reducing_Length);
                }

                // The cursor is reset to the origin so the main-end pieces below start from x = 0,
                // wherever the run transition left it.
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            //mainEnd Reducing
            if (m_main_Reducing_Length > 0.001)
            {
                // The main-end transition tapers from main to branch diameter. Only bullhead tees
                // give it a non-zero length, because setFittingDefaults sets it to zero for every
                // other branch type.
                gatheredElement.AddSurface(mainEnd, branchEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_main_Reducing_Length);
            }

            // The straight body fills whatever the transitions leave: length 30 with main and run
            // transitions of 4 each gives 22. Bullhead tees run the body at branch diameter, all
            // other types at main diameter.
            if (this.m_typeBullHeadReducingTee)
            {
                gatheredElement.AddSurface(branchEnd, branchEnd, DPoint3d.Zero,
                                BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_length - m_main_Reducing_Length - m_run_Reducing_Length); //Main
            }
            else
            {
                gatheredElement.AddSurface(mainEnd, mainEnd, DPoint3d.Zero,
                                BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_length - m_main_Reducing_Length - m_run_Reducing_Length); //Main
            }

            gatheredElement.Cursor.Location = DPoint3d.Zero;
            // Closes the main/run body set. The point passed is the origin moved half the main
            // diameter along the cursor's Y direction.
            gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMdCursY, mainEnd.Width * 0.5), 0);

            // Branch
            DPoint3d moveOrigin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // The cursor is re-initialized and tilted by the branch angle, so the branch surface
            // follows the same rotation Setup used for the branch port.
            BMechEndData boot = new BMechEndData();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Rotate(BMdCursorDirection.BMdCursY, Angle.DegreesToRadians(m_angle));
            // Boot taps use a rectangular start profile, branch diameter wide and m_branch_Width
            // deep. The cursor is moved back half the branch length along X, and the surface
            // origin is moved half the branch length along Z. For example, offset 10 and branch
            // length 8 start the cursor at x = 6 with origin (0, 0, 4).
            if (m_branch_Type_Boot)
            {
                //GatheredElement only work perfect if we specify both botton to be the same shape, to this is workround
                boot.Width = m_branch_Diameter;
                boot.Depth = m_branch_Width;
                boot.Shape = BMdEndShape.RefShapeIsRectangular;
                moveOrigin = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Length * 0.5);
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
            }
            else
            {
                // Other branches start circular, widened by the taper on each side, and begin at
                // the offset point. For example, branch 10 with taper 2 gives a start of 14 that
                // narrows to 10 over the branch length.
                boot.Width = m_branch_Diameter + m_taper_Length * 2;
                boot.Depth = boot.Width;
                boot.Shape = BMdEndShape.RefShapeIsCircular;
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
            }

            gatheredElement.AddSurface(boot, branchEnd, moveOrigin,
                                     BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_branch_Length);


            gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

            // The gathered element becomes a single element holder. Its surface area feeds the
            // component's outside-area figure before symbology is applied to the body.
            elementHolderList.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            SetTypeAndSymbology(ref elementHolderList, BMdGraphicsType.Graphics);

            // Insulation is only attempted with a non-zero thickness. CheckInsulationThickness may
            // lengthen the branch or body, or move the offset, and write these to the properties,
            // but the body above was already built from the earlier values. A false result skips
            // insulation entirely.
            if (_insulationThickness != 0 && CheckInsulationThickness())
            {
                List<ElementHolder> inslist = CreateInsulation();
                if (inslist != null)
                {
                    elementHolderList.AddRange(inslist);
                }
            }
            // End preparations and center lines are appended after the body and any insulation, so
            // the body graphics come first in the returned list.
            elementHolderList.AddRange(CreateHvacEndPreps());
            elementHolderList.AddRange(CreateCenterLine());
            return elementHolderList;
        }

        /// <summary>
        /// Checks whether the tee can carry its insulation and grows it where it cannot. Limits are
        /// computed with the insulation thickness included. A branch length or length at or below
        /// its limit is increased by one insulation thickness, and an offset at or below its lower
        /// limit is reset to half the length; each change is written to the properties. Returns
        /// false only when the offset reaches the upper limit; a zero thickness returns true.
        /// </summary>
        public bool CheckInsulationThickness()
        {
            if (_insulationThickness != 0)
            {
                double minDim;

                // The reference diameter for validation is the main diameter, or the branch
                // diameter for bullhead tees. This matches the body diameter used in
                // Create3DElements.
                minDim = this.m_main_Diameter;
                if (m_typeBullHeadReducingTee)
                {
                    minDim = this.m_branch_Diameter;
                }

                double insThickness = this._insulationThickness;
                HvacRoundTeeValidation hvacRoundTeeValidation = new HvacRoundTeeValidation(minDim, this.m_branch_Diameter, this.m_angle);
                //BranchLength
                double lowLimit = hvacRoundTeeValidation.CalculateBranchLengthLowLimit(insThickness);
                // The increase is one thickness, not up to the limit, and it is not checked again.
                // For example, branch length 10, limit 12 and thickness 1 give 11.
                if (m_branch_Length <= lowLimit)
                {
                    m_branch_Length = m_branch_Length + _insulationThickness;
                    _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
                }
                hvacRoundTeeValidation.BranchLength = m_branch_Length;

                //Length
                if (m_branch_Type_Boot)
                {
                    // Boot length is the part of the branch beyond half the reference diameter,
                    // for example 15 - 20/2 = 5.
                    double newBootLength = m_branch_Length - (minDim * 0.5);
                    hvacRoundTeeValidation.BootLength = newBootLength;
                }
                else
                {
                    //Taper
                    hvacRoundTeeValidation.TaperLength = m_taper_Length;
                }
                // The length limit covers both transitions plus one insulation thickness at each
                // end.
                lowLimit = hvacRoundTeeValidation.CalculateLengthLowLimit(m_main_Reducing_Length + m_run_Reducing_Length + insThickness * 2);

                if (m_length <= lowLimit)
                {
                    m_length = m_length + _insulationThickness;
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                }
                hvacRoundTeeValidation.TeeLength = m_length;

                //Offset
                lowLimit = hvacRoundTeeValidation.CalculateBranchOffsetLowLimit(m_main_Reducing_Length + insThickness);
                // The offset limits include the near-end transition plus one insulation thickness.
                // A low offset moves to mid-length rather than to the limit; for example, length
                // 30 gives 15.
                if (m_branch_Offset <= lowLimit)
                {
                    m_branch_Offset = m_length / 2.0;
                    _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                }
                // The upper limit is tested after any move above, so an offset that was just reset
                // can still fail here.
                double upperLimit = hvacRoundTeeValidation.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length + insThickness);
                if (m_branch_Offset >= upperLimit)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the insulation shell with the same sequence of surfaces as Create3DElements.
        /// Every diameter, the taper start width and the boot depth are enlarged by twice the
        /// insulation thickness, while lengths, offset and angle stay the same. For example, main
        /// 20 with thickness 1.5 gives a 23 profile. It reads the cached fields directly, so it
        /// relies on Setup having run.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationElements = new List<ElementHolder>();
            // Setup Dummy Data
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = m_main_Diameter + (_insulationThickness * 2);
            mainEnd.Depth = mainEnd.Width;
            mainEnd.Shape = BMdEndShape.RefShapeIsCircular;
            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = m_run_Diameter + (_insulationThickness * 2);
            runEnd.Depth = runEnd.Width;
            runEnd.Shape = BMdEndShape.RefShapeIsCircular;
            BMechEndData branchEnd = new BMechEndData();
            branchEnd.Width = m_branch_Diameter + (_insulationThickness * 2);
            branchEnd.Depth = branchEnd.Width;
            branchEnd.Shape = BMdEndShape.RefShapeIsCircular;

            // Gathered Element for Main and Run
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            //runEnd Reducing
            if (m_run_Reducing_Length > 0.001)
            {
                // Same placement as the body's run transition; only the profile sizes differ.
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_length - m_run_Reducing_Length, 0, 0.0);

                if (m_typeBullHeadReducingTee)
                {
                    gatheredElement.AddSurface(branchEnd, runEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_run_Reducing_Length);
                }
                else
                {
                    gatheredElement.AddSurface(mainEnd, runEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_run_Reducing_Length);
                }

                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            //mainEnd Reducing
            if (m_main_Reducing_Length > 0.001)
            {
                gatheredElement.AddSurface(mainEnd, branchEnd, DPoint3d.Zero,
                                           BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_main_Reducing_Length);
            }

            if (this.m_typeBullHeadReducingTee)
            {
                gatheredElement.AddSurface(branchEnd, branchEnd, DPoint3d.Zero,
                                BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_length - m_main_Reducing_Length - m_run_Reducing_Length); //Main
            }
            else
            {
                gatheredElement.AddSurface(mainEnd, mainEnd, DPoint3d.Zero,
                                BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_length - m_main_Reducing_Length - m_run_Reducing_Length); //Main
            }

            gatheredElement.Cursor.Location = DPoint3d.Zero;
            // The saved point uses the enlarged main width, so it sits half the insulated diameter
            // from the origin.
            gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMdCursY, mainEnd.Width * 0.5), 0);

            // Branch
            DPoint3d moveOrigin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            BMechEndData boot = new BMechEndData();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Rotate(BMdCursorDirection.BMdCursY, Angle.DegreesToRadians(m_angle));
            if (m_branch_Type_Boot)
            {
                //GatheredElement only work perfect if we specify both botton to be the same shape, to this is workround
                boot.Width = m_branch_Diameter + (_insulationThickness * 2);
                boot.Depth = m_branch_Width + (_insulationThickness * 2);
                boot.Shape = BMdEndShape.RefShapeIsRectangular;
                moveOrigin = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Length * 0.5);
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset - m_branch_Length * 0.5, 0.0, 0.0);
            }
            else
            {
                boot.Width = m_branch_Diameter + m_taper_Length * 2 + (_insulationThickness * 2);
                boot.Depth = boot.Width;
                boot.Shape = BMdEndShape.RefShapeIsCircular;
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
            }

            gatheredElement.AddSurface(boot, branchEnd, moveOrigin,
                                     BMdGraphicsType.Graphics, BMdComponentType.Undefined, m_branch_Length);


            gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

            insulationElements.Add(gatheredElement.Create());

            if (insulationElements != null)
            {
                // Symbology marks these elements as insulation rather than body graphics.
                SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.Insulation);
            }

            return insulationElements;
        }

        /// <summary>
        /// Returns two center lines. The first runs from the main port to the run port along the
        /// main axis. The second runs from where the branch meets the main axis to the branch port.
        /// It uses the port fields directly, so Setup must have run and the main, run and branch
        /// ports must be set.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elementHolderList = new List<ElementHolder>();

            elementHolderList.Add(_app.CreateLineElement(this.mainPort.Location, this.runPort.Location));

            //If branch offset is minor than the tee radius we need to calculate the real branch position
            DPoint3d input2 = DPoint3d.FromXYZ(m_branch_Offset, 0.0, 0.0);
            // Only a negative offset with an angle below 90 degrees moves the start point, to (0,
            // 0, offset × tan(angle)). For example, offset -2 at 45 degrees starts the line at (0,
            // 0, -2). Otherwise the line starts at (offset, 0, 0).
            if (m_branch_Offset < 0.0 && m_angle < 90.0)
            {
                double tangent = Math.Tan(m_angle * Math.PI / 180);
                input2 = DPoint3d.FromXYZ(0.0, 0.0, m_branch_Offset * tangent);
            }
            elementHolderList.Add(_app.CreateLineElement(input2, branchPort.Location));

            if (elementHolderList != null)
            {
                SetTypeAndSymbology(ref elementHolderList, BMdGraphicsType.CenterLine);
            }
            return elementHolderList;
        }

        #endregion

        #region Custom Methods


        /// <summary>
        /// This check also writes to the component. When the current spec name contains both
        /// keywords tested below (case-insensitive), and COMPONENT_TYPE does not contain "double"
        /// in any case, COMPONENT_TYPE is set to DOUBLEWALL_ONE. Returns whether the spec name
        /// matched.
        /// </summary>
        private bool checkContructionConfiguration()
        {
            bool isDoubleWallLindab = false;
            BMECApi bmApi = BMECApi.Instance;
            string specName = bmApi.CurrentSpecName;


            if (specName.ToLower().Contains("lindab")
                && specName.ToLower().Contains("doublewall"))
            {
                isDoubleWallLindab = true;

                string componentType = GetPropertyAsString("COMPONENT_TYPE", false);
                if (!componentType.ToLower().Contains("double"))
                {
                    _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                }
            }

            return isDoubleWallLindab;
        }

        /// <summary>
        /// For double-wall specs with non-zero insulation, replaces length, branch length and
        /// branch offset with values derived from the diameters and insulation thickness. The
        /// formula is chosen by the first device code group that DEVICE_TYPE_CODE contains. The
        /// three properties are written even when no group matches, in which case the current
        /// values are written back unchanged. No validation is rerun afterwards.
        /// </summary>
        private void DoubleWallLindabCalculations()
        {
            if (_insulationThickness != 0 && checkContructionConfiguration())
            {
                string deviceTypeCode = "";
                // Angle in radians, used only by the last two, angled groups.
                double angle = (m_angle * Math.PI) / 180.0;

                deviceTypeCode = GetPropertyAsString("DEVICE_TYPE_CODE", false);

                //STRAIGHT_TAP
                if (deviceTypeCode.Contains("BHTI") || deviceTypeCode.Contains("BHTUI"))
                {
                    //LENGTH_ADAPTER = (3 + BRANCH_DIAMETER + 2 x THICKNESS INSULATION )/2  (BRANCH_LENGTH)
                    //BRANCH_DIAMETER = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 6
                    //Boxlength1 = (BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 6)/2 (BRANCH_OFFSET)

                    m_branch_Length = (m_branch_Diameter + (_insulationThickness * 2)) / 2 + 3.0;
                    // Worked example for this group: branch 20 and insulation 1 give branch length
                    // 22/2 + 3 = 14, length 20 + 2 + 6 = 28 and offset 14.
                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 6.0;
                    m_branch_Offset = m_length / 2.0;

                }
                else if (deviceTypeCode.Contains("BHTRI") || deviceTypeCode.Contains("BHTRUI"))
                {
                    //Si BRANCH_DIAMETER-MAIN_DIAMETER<4 BOX_LENGTH=BRANCH_DIAMETER+2 x THICKNESS INSULATION +6+4
                    //BOX_LENGTH=BRANCH_DIAMETER+2 x THICKNESS INSULATION +6+BRANCH_DIAMETER-MAIN_DIAMETER

                    //Si BRANCH_DIAMETER-RUN_DIAMETER<4 BOX_LENGTH=BOX_LENGTH+4
                    //BOX_LENGTH=BOX_LENGTH+BRANCH_DIAMETER-RUN_DIAMETER

                    //LENGTH_ADAPTER = (3 + BRANCH_DIAMETER + 2 x THICKNESS INSULATION )/2 (BRANCH_LENGTH)
                    //BRANCH_DIAMETER = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 6

                    // Boxlength1 = ( BOX_LENGTH)/2 (BRANCH_OFFSET)

                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 6.0;

                    // Worked example: branch 20, main 18, run 10 and insulation 1 start at length
                    // 28. Since 20 - 18 = 2 is under 4, 4 is added (32); 20 - 10 = 10 is not, so
                    // 10 is added (42). The offset is then half, 21, and the branch length is 22/2
                    // + 3 = 14.
                    if (m_branch_Diameter - m_main_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_branch_Diameter - m_main_Diameter;
                    }

                    if (m_branch_Diameter - m_run_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_branch_Diameter - m_run_Diameter;
                    }

                    m_branch_Length = (m_branch_Diameter + (_insulationThickness * 2)) / 2 + 3.0;
                    m_branch_Offset = m_length / 2.0;

                }
                else if (deviceTypeCode.Contains("TBI") || deviceTypeCode.Contains("TBUI"))
                {//Control with BRANCH_DIAMETER+2 x THICKNESS INSULATION
                    //3<BRANCH_DIAMETER+2 x THICKNESS INSULATION<8 = 4
                    //9<BRANCH_DIAMETER+2 x THICKNESS INSULATION<14 = 7
                    //16<BRANCH_DIAMETER+2 x THICKNESS INSULATION<26 = 10
                    //28<BRANCH_DIAMETER+2 x THICKNESS INSULATION<46 = 13
                    //48<BRANCH_DIAMETER+2 x THICKNESS INSULATION<62 = 16
                    //Boxlength1 = (BRANCH_DIAMETER+2 x THICKNESS INSULATION)/2+4+2 (BRANCH_OFFSET)
                    //LENGTH = 4+BRANCH_DIAMETER+2 x THICKNESS INSULATION+4 (BOX_LENGTH)
                    //INNER_CONNECTION = (MAIN_DIAMETER+2 x THICKNESS INSULATION)/2+4

                    double specialDimension = 0.0;
                    // The insulated branch diameter picks a step value. A value outside every
                    // listed band (below 3, above 62, or in a gap such as 8.5 or 15) leaves it at
                    // zero. For example, branch 10 with insulation 1 gives 12, in the 9 to 14
                    // band, so 7: offset 6 + 7 + 2 = 15, branch length (main 20 + 2)/2 + 7 = 18,
                    // length 7 + 12 + 4 = 23.
                    if (m_branch_Diameter + (_insulationThickness * 2) >= 3.0 && m_branch_Diameter + (_insulationThickness * 2) <= 8)
                    {
                        specialDimension = 4.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 9.0 && m_branch_Diameter + (_insulationThickness * 2) <= 14)
                    {
                        specialDimension = 7.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 16.0 && m_branch_Diameter + (_insulationThickness * 2) <= 26)
                    {
                        specialDimension = 10.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 28.0 && m_branch_Diameter + (_insulationThickness * 2) <= 46)
                    {
                        specialDimension = 13.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 48.0 && m_branch_Diameter + (_insulationThickness * 2) <= 62)
                    {
                        specialDimension = 16.0;
                    }

                    double boxLengt1 = (m_branch_Diameter + (_insulationThickness * 2)) / 2.0 + specialDimension + 2.0;
                    m_branch_Offset = boxLengt1;
                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + specialDimension;
                    m_length = specialDimension + (m_branch_Diameter + (_insulationThickness * 2)) + 4.0;


                }
                else if (deviceTypeCode.Contains("TBRI") || deviceTypeCode.Contains("TBRUI"))
                {
                    //Control with BRANCH_DIAMETER+2 x THICKNESS INSULATION
                    //3<BRANCH_DIAMETER+2 x THICKNESS INSULATION<8 = 4
                    //9<BRANCH_DIAMETER+2 x THICKNESS INSULATION<14 = 7
                    //16<BRANCH_DIAMETER+2 x THICKNESS INSULATION<26 = 10
                    //28<BRANCH_DIAMETER+2 x THICKNESS INSULATION<46 = 13
                    //48<BRANCH_DIAMETER+2 x THICKNESS INSULATION<62 = 16
                    //BOXLENGHT= 4 (special dimension) +BRANCH_DIAMETER+2 x THICKNESS INSULATION + 4

                    //BD = BRANCH_DIAMETER+2 x THICKNESS INSULATION
                    //BRANCH_LENGTH = MAIN_DIAMETER+2 x THICKNESS INSULATION /2 + special dimension

                    double specialDimension = 0.0;
                    // Same bands as the group above. This group also lengthens the body by the
                    // main-to-run difference, adding at least 4.
                    if (m_branch_Diameter + (_insulationThickness * 2) >= 3.0
                        && m_branch_Diameter + (_insulationThickness * 2) <= 8)
                    {
                        specialDimension = 4.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 9.0
                             && m_branch_Diameter + (_insulationThickness * 2) <= 14)
                    {
                        specialDimension = 7.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 16.0
                             && m_branch_Diameter + (_insulationThickness * 2) <= 26)
                    {
                        specialDimension = 10.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 28.0
                             && m_branch_Diameter + (_insulationThickness * 2) <= 46)
                    {
                        specialDimension = 13.0;
                    }
                    else if (m_branch_Diameter + (_insulationThickness * 2) >= 48.0
                             && m_branch_Diameter + (_insulationThickness * 2) <= 62)
                    {
                        specialDimension = 16.0;
                    }

                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + specialDimension;
                    double boxLengt1 = (m_branch_Diameter + (_insulationThickness * 2)) / 2.0 + specialDimension + 2.0;
                    m_branch_Offset = boxLengt1;
                    m_length = specialDimension + (m_branch_Diameter + (_insulationThickness * 2)) + 4.0;

                    // The offset was set above from the step value, so this addition lengthens the
                    // body without moving the branch.
                    if (m_main_Diameter - m_run_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_main_Diameter - m_run_Diameter;
                    }
                }
                else if (deviceTypeCode.Contains("TCCI") || deviceTypeCode.Contains("TCCUI"))
                {
                    //LENGTH_ADAPTER = MAIN_DIAMETER + 2 x THICKNESS INSULATION )/2 + 6
                    //LENGTH = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 8
                    //Boxlength1 = LENGTH/2

                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + 6.0;
                    // Example: main 20, branch 10 and insulation 1 give branch length 22/2 + 6 =
                    // 17, length 12 + 8 = 20 and offset 10.
                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 8.0;
                    m_branch_Offset = m_length / 2.0;
                }
                else if (deviceTypeCode.Contains("TCCRI") || deviceTypeCode.Contains("TCCRUI"))
                {
                    //LENGTH_ADAPTER = (MAIN_DIAMETER + 2 x THICKNESS INSULATION )/2 + 6
                    //LENGTH = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 8

                    //Si BRANCH_DIAMETER-RUN_DIAMETER<4
                    //LENGTH = LENGTH + 4
                    //LENGTH = LENGTH + BRANCH_DIAMETER-RUN_DIAMETER

                    //Boxlength1 = LENGTH/2

                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + 6.0;

                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 8.0;
                    // The offset is taken as half the length before the main-to-run addition
                    // below. So main 20, run 18, branch 10 and insulation 1 give offset 10 and a
                    // final length of 24.
                    m_branch_Offset = m_length / 2.0;

                    if (m_main_Diameter - m_run_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_main_Diameter - m_run_Diameter;
                    }
                }
                else if (deviceTypeCode.Contains("TCPI") || deviceTypeCode.Contains("TCPUI"))
                {
                    //LENGTH_ADAPTER = (MAIN_DIAMETER + 2 x THICKNESS INSULATION )/2 +1
                    //LENGTH = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 6

                    //Boxlength1 = LENGTH/2

                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + 1.0;
                    // Same scheme as the group above, with 1 and 6 as the additions. Main 20,
                    // branch 10 and insulation 1 give branch length 12, length 18 and offset 9.
                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 6.0;
                    m_branch_Offset = m_length / 2.0;
                }
                else if (deviceTypeCode.Contains("TCPRI") || deviceTypeCode.Contains("TCPRUI"))
                {
                    //LENGTH_ADAPTER = (MAIN_DIAMETER + 2 x THICKNESS INSULATION )/2 +1
                    //LENGTH = BRANCH_DIAMETER + 2 x THICKNESS INSULATION + 6
                    //Si BRANCH_DIAMETER-RUN_DIAMETER<4
                    //LENGTH = LENGTH + 4
                    //LENGTH = LENGTH + BRANCH_DIAMETER-RUN_DIAMETER

                    //Boxlength1 = LENGTH/2

                    m_branch_Length = (m_main_Diameter + (_insulationThickness * 2)) / 2.0 + 1.0;

                    m_length = m_branch_Diameter + (_insulationThickness * 2) + 6.0;
                    m_branch_Offset = m_length / 2.0;

                    // As in the other reduced groups, the offset keeps half the length from before
                    // this addition.
                    if (m_main_Diameter - m_run_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_main_Diameter - m_run_Diameter;
                    }
                }
                else if (deviceTypeCode.Contains("TVI") || deviceTypeCode.Contains("TVUI"))
                {
                    //    = TAN(60)*2,5+(BRANCH_DIAMETER+2 x THICKNESS INSULATION)/2)/TAN(60)+((MAIN_DIAMETER+2 x THICKNESS INSULATION)/2)/SIN(60)  (BRANCH_DIAMETER)
                    //BRANCH_DIAMETER+2 x THICKNESS INSULATION)*(1/SIN(60))+4  (LENGTH)
                    //LENGTH/2-((MAIN_DIAMETER+2 x THICKNESS INSULATION)/2)/TAN(60)  (BRANCH_OFFSET)
                    m_branch_Length = (Math.Tan(angle) * 2.5 + ((m_branch_Diameter + (_insulationThickness * 2)) / 2.0)) /
                            Math.Tan(angle) +
                            (((m_main_Diameter + (_insulationThickness * 2)) / 2.0) / Math.Sin(angle));

                    // Angled groups, worked with angle 60, branch 10, main 20 and insulation 1.
                    // Branch length is (tan·2.5 + 6)/tan + 11/sin ≈ 5.96 + 12.70 ≈ 18.67, and
                    // length is 12/sin + 4 ≈ 17.86.
                    m_length = ((m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle))) + 4.0;

                    // The offset reduces to length/2 - (insulated main/2)/tan(angle), here 17.86/2
                    // - 11/1.732 ≈ 8.93 - 6.35 ≈ 2.58.
                    m_branch_Offset = (m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle)) +
                                      4.0 -
                                      (((m_main_Diameter + (_insulationThickness * 2)) / 2.0) / Math.Tan(angle) +
                                       (((m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle))) + 4.0) / 2.0);
                }
                else if (deviceTypeCode.Contains("TVRI") || deviceTypeCode.Contains("TVRUI"))
                {
                    //BRANCH_LENGTH = TAN(60)*2,5+(BRANCH_DIAMETER+2 x THICKNESS INSULATION)/2)/TAN(60)+((MAIN_DIAMETER+2 x THICKNESS INSULATION)/2)/SIN(60)
                    //LENGTH = (BRANCH_DIAMETER+2 x THICKNESS INSULATION)*(1/SIN(60))+4

                    //Si BRANCH_DIAMETER-RUN_DIAMETER<4
                    //LENGTH = LENGTH + 4
                    //LENGTH = LENGTH + BRANCH_DIAMETER-RUN_DIAMETER

                    //BRANCH_OFFSET = LENGTH/2-((MAIN_DIAMETER+2 x THICKNESS INSULATION)/2)/TAN(60)
                    m_branch_Length = (Math.Tan(angle) * 2.5 + ((m_branch_Diameter + (_insulationThickness * 2)) / 2.0)) /
                            Math.Tan(angle) +
                            (((m_main_Diameter + (_insulationThickness * 2)) / 2.0) / Math.Sin(angle));

                    m_length = ((m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle))) + 4.0;
                    if (m_main_Diameter - m_run_Diameter < 4.0)
                    {
                        m_length += 4.0;
                    }
                    else
                    {
                        m_length += m_main_Diameter - m_run_Diameter;
                    }

                    // The offset rebuilds the length from the diameters instead of reading
                    // m_length, so the main-to-run addition above does not shift it. It equals the
                    // value the group above would give.
                    m_branch_Offset = (m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle)) +
                                      4.0 -
                                      (((m_main_Diameter + (_insulationThickness * 2)) / 2.0) / Math.Tan(angle) +
                                       (((m_branch_Diameter + (_insulationThickness * 2)) * (1 / Math.Sin(angle))) + 4.0) / 2.0);
                }

                // Written back whenever the outer test passes, whether or not a device code group
                // matched.
                _bmECObject.SetDoubleValue("LENGTH", m_length);
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", m_branch_Offset);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length); 
            }
            
        }

        /// <summary>
        /// Loads every cached dimension from the properties and forces it into a buildable range,
        /// writing corrected values back. First, diameters are raised to the lowest dimension, the
        /// angle is capped at its maximum and a negative taper is zeroed. Branch-type rules then
        /// set the reducing lengths and further limits, and validation limits fix branch length,
        /// length and offset. Finally, the double-wall recalculation may override length, branch
        /// length and offset.
        /// </summary>
        public void setFittingDefaults()
        {
            double minDim = Branch.LowestDimension;
            double minAngle = Branch.LowestAngle;
            double maxAngle = Branch.MaximumAngle;
            double minDimTee;

            // Smallest transition length. Under the rules below, a transition shorter than this is
            // stretched to it.
            double minReducer45 = HvacUtil.ConvertValue(4.0);

            // Read ECP values
            this.m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            this.m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            this.m_length = _bmECObject.GetDoubleValue("LENGTH");
            this.m_angle = _bmECObject.GetDoubleValue("ANGLE");
            this.m_branch_Offset = _bmECObject.GetDoubleValue("BRANCH_OFFSET");
            this.m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            this.m_taper_Length = _bmECObject.GetDoubleValue("TAPER_LENGTH");
            // Flags and boot width are reset on each load so that a change of branch type takes
            // effect. The branch-type rules below set them again.
            m_typeBullHeadReducingTee = false;
            m_branch_Type_Boot = false;
            m_branch_Width = 0.0;

            // Set defults
            if (m_main_Diameter < minDim)
            {
                m_main_Diameter = minDim;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_run_Diameter < minDim)
            {
                m_run_Diameter = minDim;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }
            if (m_branch_Diameter < minDim)
            {
                m_branch_Diameter = minDim;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }
            if (m_angle > maxAngle)
            {
                m_angle = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }

            if (m_taper_Length < 0.0)
            {
                m_taper_Length = 0.0;
                _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
            }

            // The branch type is normalized before comparison: empty becomes STRAIGHT_TAP, the
            // text is uppercased and spaces become underscores, so "boot tap" matches BOOT_TAP.
            // Any unlisted type follows the straight rules in the final else.
            string branchType = GetPropertyAsString("BRANCH_TYPE", false);
            if (branchType == "")
            {
                branchType = "STRAIGHT_TAP";
            }
            branchType = branchType.ToUpper();
            if (branchType.Contains(" "))
            {
                branchType = branchType.Replace(" ", "_");
            }

            #region Fitting Specific defaults
            // Boot taps get no taper, an angle of at least 90, and run and branch no larger than
            // main. The run transition is the main-to-run difference, raised to the minimum when
            // it is positive but short. For example, with minReducer45 of 4, main 20 and run 18
            // give 2, which is raised to 4.
            if (branchType == "BOOT_TAP")
            {
                m_branch_Type_Boot = true;
                //Special rules for Boot Taps...
                if (m_taper_Length > 0.0)
                {
                    m_taper_Length = 0.0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }
                if (this.m_angle < 90.0)
                {
                    this.m_angle = 90.0;
                    _bmECObject.SetDoubleValue("ANGLE", this.m_angle);
                }
                if (m_run_Diameter > m_main_Diameter)
                {
                    m_run_Diameter = m_main_Diameter;
                    _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
                }

                if (this.m_branch_Diameter > m_main_Diameter)
                {
                    this.m_branch_Diameter = m_main_Diameter;
                    _bmECObject.SetDoubleValue("BRANCH_DIAMETER", this.m_branch_Diameter);
                }

                this.m_main_Reducing_Length = 0;
                this.m_run_Reducing_Length = m_main_Diameter - m_run_Diameter;
                if (this.m_run_Reducing_Length > 0 && this.m_run_Reducing_Length < minReducer45)
                {
                    this.m_run_Reducing_Length = minReducer45;
                }
                // Boot and straight tees validate against the main diameter, bullheads against the
                // branch diameter.
                minDimTee = m_main_Diameter;
            }
            else if (branchType == "BULLHEAD_TAP")
            {

                // Bullhead taps get no taper and an angle of at least 90. Both transitions reduce
                // from the branch diameter, one to main and one to run.
                if (m_taper_Length > 0.0)
                {
                    m_taper_Length = 0.0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }
                if (this.m_angle < 90.0)
                {
                    this.m_angle = 90.0;
                    _bmECObject.SetDoubleValue("ANGLE", this.m_angle);
                }

                m_typeBullHeadReducingTee = true;
                this.m_main_Reducing_Length = m_branch_Diameter - m_main_Diameter;

                // A non-zero main transition under the minimum is set to the minimum. If the
                // branch is not at least 0.01 larger than main, main shrinks to branch minus the
                // minimum. When that would fall below the lowest dimension, main becomes the
                // lowest dimension and branch grows to it plus the minimum. Example: branch 20,
                // main 22, minimum 4, lowest 3 turn the transition of -2 into 4 and main into 16.
                if (this.m_main_Reducing_Length != 0 && this.m_main_Reducing_Length < minReducer45)
                {
                    this.m_main_Reducing_Length = minReducer45;
                    if (m_branch_Diameter - m_main_Diameter < 0.01)
                    {
                        if ((m_branch_Diameter - minReducer45) < minDim)
                        {
                            m_main_Diameter = minDim;
                            m_branch_Diameter = m_main_Diameter + minReducer45;
                            _bmECObject.SetDoubleValue("BRANCH_DIAMETER", this.m_branch_Diameter);
                        }
                        else
                        {
                            m_main_Diameter = m_branch_Diameter - minReducer45;
                        }
                        _bmECObject.SetDoubleValue("MAIN_DIAMETER", this.m_main_Diameter);
                    }
                }

                this.m_run_Reducing_Length = m_branch_Diameter - m_run_Diameter;
                // The run side follows the same pattern with the run diameter, entered only when
                // the main transition is non-zero. Continuing the example with run 20: the
                // transition 0 becomes 4 and run becomes 16. If the branch is raised here, the
                // main transition is recomputed from the new branch.
                if (this.m_main_Reducing_Length != 0 && this.m_run_Reducing_Length < minReducer45)
                {
                    this.m_run_Reducing_Length = minReducer45;
                    if (m_branch_Diameter - m_run_Diameter < 0.01)
                    {
                        if ((this.m_branch_Diameter - minReducer45) < minDim)
                        {
                            m_run_Diameter = minDim;
                            m_branch_Diameter = this.m_run_Diameter + minReducer45;
                            _bmECObject.SetDoubleValue("BRANCH_DIAMETER", this.m_branch_Diameter);
                            m_main_Reducing_Length = m_branch_Diameter - m_main_Diameter;
                        }
                        else
                        {
                            m_run_Diameter = this.m_branch_Diameter - minReducer45;
                        }

                        _bmECObject.SetDoubleValue("RUN_DIAMETER", this.m_run_Diameter);
                    }
                }
                minDimTee = m_branch_Diameter;
            }
            else
            {
                // Straight and any other type: run and branch are capped at main, the angle is
                // raised to the minimum, and the run transition is set as for boot taps.
                if (m_run_Diameter > m_main_Diameter)
                {
                    m_run_Diameter = m_main_Diameter;
                    _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
                }

                if (m_branch_Diameter > m_main_Diameter)
                {
                    m_branch_Diameter = m_main_Diameter;
                    _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
                }

                if (m_angle < minAngle)
                {
                    m_angle = minAngle;
                    _bmECObject.SetDoubleValue("ANGLE", m_angle);
                }

                m_main_Reducing_Length = 0;
                m_run_Reducing_Length = m_main_Diameter - m_run_Diameter;
                this.m_run_Reducing_Length = m_main_Diameter - m_run_Diameter;
                if (this.m_run_Reducing_Length > 0 && this.m_run_Reducing_Length < minReducer45)
                {
                    this.m_run_Reducing_Length = minReducer45;
                }

                minDimTee = m_main_Diameter;
                // The taper start may not exceed the main diameter. Main 20, branch 16 and taper 3
                // give 22, so the taper becomes (20 - 16)/2 = 2.
                if (m_branch_Diameter + (m_taper_Length * 2) > minDimTee)
                {
                    m_taper_Length = (minDimTee - m_branch_Diameter) / 2.0;
                    _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
                }
            }
            #endregion

            // Limits are computed from the corrected diameters and angle. Each stage feeds its
            // settled value (branch length, boot or taper length, tee length) into the validator
            // before the next limit is asked for, so this order must be kept.
            HvacRoundTeeValidation validation = new HvacRoundTeeValidation(minDimTee, this.m_branch_Diameter, this.m_angle);
            //Branch length along the branch centerline
            double limit = validation.CalculateBranchLengthLowLimit(0);
            limit += Branch.LowestLength;

            if (m_branch_Length < limit)
            {
                // Raised values are rounded to two decimals after adding 0.004; for example, a
                // limit of 5.107 gives 5.11. Length and offset below use the same rounding.
                this.m_branch_Length = Math.Round(limit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", this.m_branch_Length);
            }
            validation.BranchLength = this.m_branch_Length;

            // The boot's depth is branch diameter plus branch length. The validator's boot length
            // is the branch length beyond half the reference diameter, for example 15 - 10 = 5 for
            // main 20.
            if (this.m_branch_Type_Boot)
            {
                //m_branch_Type_Boot, drive the shape of the adjacent end to be useb by eleement holder. the default is Perpendicular,
                this.m_branch_Width = m_branch_Diameter + m_branch_Length;
                double bootLength = this.m_branch_Length - (minDimTee * 0.5);
                validation.BootLength = bootLength;
            }
            else
            {
                //Taper
                validation.TaperLength = m_taper_Length;
            }

            // The length must hold both transitions plus the lowest main and run distances.
            limit = validation.CalculateLengthLowLimit(m_main_Reducing_Length + m_run_Reducing_Length);
            limit += Branch.LowestMainDistance + Branch.LowestRunDistance;
            double lengthLimit = limit;

            if (this.m_length < limit)
            {
                //Length
                this.m_length = Math.Round(limit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
            }
            validation.TeeLength = this.m_length;

            //Offset
            limit = validation.CalculateBranchOffsetLowLimit(m_main_Reducing_Length);
            // The lower offset limit includes the main transition and the lowest main distance.
            // The upper limit below subtracts the lowest run distance.
            limit += Branch.LowestMainDistance;
            if (m_branch_Offset < limit)
            {
                this.m_branch_Offset = Math.Round(limit + 0.004, 2);
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", this.m_branch_Offset);
            }

            double limitUpper = validation.CalculateBranchOffsetUpperLimit(m_run_Reducing_Length) - Branch.LowestRunDistance;

            // When the lower offset limit exceeds the upper one, the length grows by the gap and
            // the upper limit moves up by the same rounded gap. For example, lower 12 and upper 10
            // add 2 to the length and give an upper limit of 12.
            if (limit > limitUpper)
            {
                //Increase Length when Offset is cutting the banch in two parts
                this.m_length = this.m_length + (limit - limitUpper);

                this.m_length = Math.Round(this.m_length + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
                validation.TeeLength = this.m_length;
                limitUpper = limitUpper + Math.Round((limit - limitUpper) + 0.004, 2);
            }

            // An offset above the upper limit is pulled down to it. The stored property is rounded
            // to two decimals, while the field keeps the unrounded value.
            if (this.m_branch_Offset > limitUpper)
            {
                this.m_branch_Offset = limitUpper;
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", Math.Round(this.m_branch_Offset, 2));
            }

            //Recalculate Length if branch length and/or offset hav been changed
            limit = validation.CalculateLengthLowLimit(m_main_Reducing_Length + m_run_Reducing_Length);
            // Same limit formula as the first length check, applied after the validator's tee
            // length may have changed above.
            limit += Branch.LowestMainDistance + Branch.LowestRunDistance;
            if (this.m_length < limit)
            {
                //Length
                this.m_length = Math.Round(limit + 0.004, 2);
                _bmECObject.SetDoubleValue("LENGTH", this.m_length);
            }

            // Runs last, so for double-wall specs its values replace the length, branch length and
            // offset set by the limits above.
            DoubleWallLindabCalculations();
        }
        #endregion
    }
}
