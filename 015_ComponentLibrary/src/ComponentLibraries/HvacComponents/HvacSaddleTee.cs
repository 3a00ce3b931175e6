/*
 * Builds the 3D model of a round HVAC saddle tee: a straight round run pipe with a round branch,
 * no larger than the run, joined to its side, plus optional insulation, end preps and centre
 * lines. Setup reads the dimensions through setFittingDefaults, which clamps them and writes
 * corrected values back to the property object, then places the three ports and the placement
 * points. Create3DElements calls Setup, builds the run pipe with a rectangular cut where the
 * branch meets it, then adds the lofted branch from CreateBranch and the insulation from
 * CreateInsulation. The branch is solved in a 2D section through the run pipe, where
 * CalculateBranchFrontAndBackPoint finds where lines from the branch end's top and bottom touch
 * the run circle. Every geometry method reads the m_ dimension fields, so Setup must fill them
 * first.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// _ports holds main, run and branch in that index order, and Setup reads them back by index 0,
    /// 1 and 2.
    /// </summary>
    public class HvacSaddleTee : HvacComponent
    {
        bool m_initialized = false;
        /// <summary>
        /// Dimensions filled and clamped by setFittingDefaults on each Setup; run diameter ends up
        /// equal to main diameter, and branch diameter between 1 and main diameter.
        /// </summary>
        double m_main_Diameter = 0.0;
        double m_run_Diameter = 0.0;
        double m_branch_Diameter = 0.0;
        double m_pipe_Length = 0.0;
        /// <summary>
        /// Derived as (pipe length − saddle length) / 2, the straight stretch on each side of the
        /// saddle; e.g. pipe 20, saddle 8 gives 6.
        /// </summary>
        double m_taper_Length = 0.0;
        double m_branch_Length = 0.0;
        double m_saddle_Length = 0.0;
        double m_branch_Run = 0.0;
        double m_branch_Rise = 0.0;
        string m_type = "";
        /// <summary>
        /// Reset to 0 by setFittingDefaults and set by CreateInsulation before it calls
        /// CreateBranch, where it scales how far insulation widens the saddle edges.
        /// </summary>
        double m_branch_Reducing = 0.0;

        /// <summary>
        /// Setup reassigns these from _ports with "as", so an entry of another type leaves the
        /// field null.
        /// </summary>
        protected Bentley.Building.Mechanical.Components.RoundGasPort mainPort = null;
        protected Bentley.Building.Mechanical.Components.RoundGasPort runPort = null;
        protected Bentley.Building.Mechanical.Components.RoundGasPort branchPort = null;

        /// <summary>
        /// Creates the three ports with IDs 1 to 3; their positions are set later in Setup.
        /// </summary>
        public HvacSaddleTee()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            branchPort = new RoundGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";
            this._ports.Add(mainPort);
            this._ports.Add(runPort);
            this._ports.Add(branchPort);
        }

        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }
            base.Setup();

            // Run and branch ports are re-read only when exactly three ports exist; otherwise the
            // fields keep their earlier objects.
            mainPort = this._ports[0] as Bentley.Building.Mechanical.Components.RoundGasPort;
            if (this._ports.Count == 3)
            {
                 runPort = this._ports[1] as Bentley.Building.Mechanical.Components.RoundGasPort;
                 branchPort = this._ports[2] as Bentley.Building.Mechanical.Components.RoundGasPort;
            }
            // Must come before the port placement below, which uses the clamped dimensions.
            setFittingDefaults();
            if (mainPort != null)
            {
                // The run axis lies along X: main port at the origin facing −X, run port at the
                // pipe length facing +X.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Diameter = m_main_Diameter;
            }
            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(m_pipe_Length, 0.0, 0.0);
                runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Diameter = m_run_Diameter;
            }

            // A fresh cursor turned a quarter turn about FRONT supplies the branch port's frame:
            // its column 2 becomes the orientation and column 0 the direction.
            BMCursor saTempCursor = new BMCursor();
            saTempCursor.Rotate(BMdCursorDirection.FRONT, Math.PI / 2);

            DVector3d saTempCPAOri, saTempBranchOri;

            saTempCPAOri = saTempCursor.Orientation.GetColumn(0);
            saTempBranchOri = saTempCursor.Orientation.GetColumn(2);
            saTempBranchOri.NormalizeInPlace();
            saTempCPAOri.NormalizeInPlace();

            DPoint3d BranchLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // X starts from branch radius plus taper, minus the run offset, which the defaults
            // keep ≤ 0; e.g. branch 6, taper 6, offset 0 gives X = 9. Z puts the branch end one
            // branch length away from the run axis.
            BranchLocation.X = m_branch_Diameter * 0.5 + m_taper_Length - m_branch_Run;
            BranchLocation.Y = (m_branch_Diameter - m_main_Diameter) * 0.5 - m_branch_Rise;
            BranchLocation.Z = -m_branch_Length;
            if (branchPort != null)
            {
                branchPort.Location = BranchLocation;
                branchPort.Orientation = saTempBranchOri;
                branchPort.Direction = saTempCPAOri;
                branchPort.Diameter = m_branch_Diameter;
            }
            //setup placement point
            _placementPoints.Clear();
            if (mainPort != null)
            {
                PlacementPoint placementPointMain = new PlacementPoint(mainPort);
                placementPointMain.IsPort = true;
                _placementPoints.Add(placementPointMain);
            }
            PlacementPoint placementPointRun = new PlacementPoint(runPort);
            placementPointRun.IsPort = true;
            _placementPoints.Add(placementPointRun);

            if (mainPort != null)
            {
                PlacementPoint placementPointBranch = new PlacementPoint(branchPort);
                placementPointBranch.IsPort = true;
                _placementPoints.Add(placementPointBranch);
            }
            // Saddle/2 + taper equals half the pipe length (pipe 20, saddle 8: 4 + 6 = 10), so
            // this non-port point sits at the run pipe's middle.
            BranchLocation = DPoint3d.FromXYZ(m_saddle_Length * 0.5 + m_taper_Length, 0.0, 0.0);
            PlacementPoint placementPoint2 = new PlacementPoint(BranchLocation);
            placementPoint2.IsPort = false;
            _placementPoints.Add(placementPoint2);
        }

        /// <summary>
        /// Returns all model elements: run pipe with branch cut, branch, optional insulation, end
        /// preps and centre lines, in that order.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Reset before the run and branch areas from this build are passed to
            // CalculateOutsideSurfaceArea.
            this.surfaceArea = 0;
            List<ElementHolder> geomElements = new List<ElementHolder>();
            // Refreshes dimensions and ports, so edits to the properties show up on each rebuild.
            Setup();
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;

            // Start and end diameters are main and run diameter, which setFittingDefaults makes
            // equal, giving a straight cylinder of pipe length.
            BMechEndData runEnds = new BMechEndData();
            runEnds.Width = m_main_Diameter;
            runEnds.Depth = runEnds.Width;
            runEnds.Shape = BMdEndShape.Circle;
            BMechEndData branchEnds = new BMechEndData();
            branchEnds.Width = m_run_Diameter;
            branchEnds.Depth = branchEnds.Width;
            branchEnds.Shape = BMdEndShape.Circle;

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;
          
            gatheredElement.AddSurface(runEnds, branchEnds, DPoint3d.Zero,       //EndShape
                                        Bentley.Building.Mechanical.Components.BMdGraphicsType.NORMAL,         //FitTypes
                                        Bentley.Building.Mechanical.Components.BMdComponentType.PIPE,          //BType
                                        m_pipe_Length);         //Length
         
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            // Body set point is half the run diameter from the origin along the cursor's FRONT
            // direction.
            DPoint3d runCenter = gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location,
                                                                BMdCursorDirection.FRONT, runEnds.Width / 2);

            gatheredElement.SaveBodySet(runCenter);

            double BranchWidth = m_main_Diameter;  // branch diameter
            double dEccentricAngle = 0;                        // eccentric angle
            // The starting width is overwritten; with zero insulation this yields the chord
            // between the two tangent points and the eccentric angle.
            CalculateBranchCuttingSize(ref BranchWidth, ref dEccentricAngle, 0.0);
 
            // The cut block is rectangular: width is the tangent chord, depth the saddle length
            // along the run.
            BMechEndData branchCutEnds = new BMechEndData();
            branchCutEnds.Width = BranchWidth;
            branchCutEnds.Depth=  m_saddle_Length;
            branchCutEnds.Shape = BMdEndShape.Rectangular;

            BMechEndData PipeCutEnds = new BMechEndData();
            PipeCutEnds.Width = BranchWidth;
            PipeCutEnds.Depth = m_saddle_Length;
            PipeCutEnds.Shape = BMdEndShape.Rectangular;

            DPoint3d ptTemp;
            ptTemp = default(DPoint3d);
            // Point above the run port end at the run radius; it is saved as a body set and later
            // given as the cutting tool's keep point.
            ptTemp = DPoint3d.FromXYZ(((Port)runPort).Location.x, ((Port)runPort).Location.y, (m_main_Diameter / 2.0));
            gatheredElement.SaveBodySet (ptTemp);

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Rotate(BMdCursorDirection.FRONT, Math.PI / 2);

            // Branch cut is placed at the pipe's middle (saddle/2 + taper = pipe/2).
            double BranchStart = m_saddle_Length * 0.5 + m_taper_Length;
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(BranchStart, 0.0, 0.0);
            DPoint3d savedPointAlongCpaAxis = DPoint3d.Zero;
            gatheredElement.AddSurface(branchCutEnds, PipeCutEnds, savedPointAlongCpaAxis,       //EndShape
                            BMdGraphicsType.NORMAL,         //FitTypes
                            BMdComponentType.ELBOW,          //BType
                            m_branch_Length);         //Length

            gatheredElement.SetCuttingToolSubsetKeepPoint(ptTemp);
            gatheredElement.SaveCuttingToolSet(gatheredElement.Cursor.Location);
            //create elements for run
             geomElements.Add(gatheredElement.Create());
             CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            SetTypeAndSymbology(ref geomElements, BMdGraphicsType.NORMAL);

            // Only the run element is in the list at this point, so just the run with its cut is
            // turned about the origin by the negative eccentric angle; the branch added next is
            // not rotated.
            if (Math.Abs(dEccentricAngle) > 0.0)
            {

                DMatrix3d	 rotationMatrix;
                rotationMatrix = default(DMatrix3d);
                Bentley.Geometry.Angle ang_ = Bentley.Geometry.Angle.FromRadians(dEccentricAngle);
                rotationMatrix.InitRotation(0, -ang_);

                _app.TranslateElement(geomElements, rotationMatrix, DPoint3d.FromXYZ(0.0, 0.0, 0.0));
            }


           //create branch
            geomElements.AddRange(CreateBranch(0.0));

            //insulation
            if ((_insulationThickness!=0.0) && (CheckInsulationThickness(_insulationThickness)))
            {
                // CreateInsulation may return null, hence the check before adding.
                List<ElementHolder> geomElementsInsulation = CreateInsulation();
                if (geomElementsInsulation !=null)
                    geomElements.AddRange(geomElementsInsulation);
            }

            // Add End Preps
            geomElements.AddRange(CreateHvacEndPreps());

            // Add CenterLine
            geomElements.AddRange(CreateCenterLine());
   
            return geomElements;
        }

        /// <summary>
        /// Returns through the ref arguments the cut width and the eccentric angle, for a given
        /// insulation thickness added to both radii.
        /// </summary>
        private void CalculateBranchCuttingSize(ref double dWidth, ref double dEccAng, double dInsulation)
        {
            DPoint3d[] SaddleTeePoints = new DPoint3d[5];
            // Run radius grown by the insulation; the run axis is the local origin in this 2D
            // section.
            double temp_run_diameter = m_main_Diameter * 0.5 + dInsulation;
            double dX = 0.0;
            double dY = 0.0;
            double dZ = 0.0;

            SaddleTeePoints[0] = DPoint3d.FromXYZ(dX, dY, dZ);

            dX = m_branch_Length;
            // Points 1 and 2 are the top and bottom of the branch end (branch diameter plus twice
            // the insulation apart), matching points 3 and 5 in CreateBranch. E.g. main 10, branch
            // 6, rise −2, no insulation: Z = 3 and −3.
            dZ = (m_branch_Diameter) - m_branch_Rise - temp_run_diameter + (dInsulation * 2.0);
            SaddleTeePoints[1] = DPoint3d.FromXYZ(dX, dY, dZ);

            dZ = dZ - (m_branch_Diameter + 2.0 * dInsulation);
            SaddleTeePoints[2] = DPoint3d.FromXYZ(dX, dY, dZ);

            CalculateBranchFrontAndBackPoint(ref SaddleTeePoints[1], ref SaddleTeePoints[0],
								temp_run_diameter, ref SaddleTeePoints[3], false);

            // The helper returns Y = 0; both points then get the same Y, so the distance below is
            // the chord in the XZ section.
            SaddleTeePoints[3].Y = m_saddle_Length / 2.0 + dInsulation;
            CalculateBranchFrontAndBackPoint(ref SaddleTeePoints[2], ref SaddleTeePoints[0],
								temp_run_diameter, ref SaddleTeePoints[4], true);

            SaddleTeePoints[4].Y = m_saddle_Length / 2.0 + dInsulation;

            dWidth = SaddleTeePoints[4].Distance(ref SaddleTeePoints[3]);

            dX = SaddleTeePoints[3].X - SaddleTeePoints[4].X;
            dZ = SaddleTeePoints[3].Z - SaddleTeePoints[4].Z;
            // When the branch end is centred on the run axis (rise = (branch − main)/2), the
            // tangent points mirror across it, dX is 0 and the angle is 0; a zero dZ also yields 0
            // rather than calling Atan2.
            if (Math.Abs(dZ) > 0.0)
                dEccAng= Math.Atan2(dX, dZ) ;
            else
                dEccAng = 0.0;
        }
        /// <summary>
        /// Finds, relative to ptsCenter, the point where a line from ptsPoint touches the circle of
        /// radius dRadius in the XZ plane; bNegate picks the other of the two tangent points.
        /// </summary>
        private void CalculateBranchFrontAndBackPoint(ref DPoint3d ptsPoint, ref DPoint3d ptsCenter,
									double dRadius, ref DPoint3d ptsTPoint,
									bool bNegate)
        {
            double dAngle = 0.0;
            double dx = ptsPoint.X - ptsCenter.X;
            double dz = ptsPoint.Z - ptsCenter.Z;
            double dD = Math.Sqrt(dx * dx + dz * dz);

            // A point on or inside the circle has no tangent, so the result falls back to the top
            // of the circle, (0, 0, radius).
            if (dD > dRadius)
            {
                // Tan of the centre angle between the point and its tangent point; e.g. d = 5, r =
                // 3 gives 4/3, about 53.13°, whose cosine is r/d = 0.6.
                double ratio = Math.Sqrt(dD * dD - dRadius * dRadius) / dRadius;

                dAngle = Math.Atan(ratio);
                if (bNegate)
                    dAngle = dAngle * (-1);

                // Rotates the centre-to-point vector by that angle in the XZ plane, then scales it
                // to the radius; the centre is not added back, so callers pass the origin as
                // centre.
                double x = dx * Math.Cos(dAngle) - dz * Math.Sin(dAngle);
                double z = dz * Math.Cos(dAngle) + dx * Math.Sin(dAngle);

                ratio = Math.Sqrt(x * x + z * z);

                x = (x / ratio) * dRadius; ;
                z = (z / ratio) * dRadius;

                ptsTPoint = DPoint3d.FromXYZ(x, 0.0, z);
            }
            else
            {
                ptsTPoint = DPoint3d.FromXYZ(0.0, 0.0, dRadius);
            }

         }

	    /// <summary>
	    /// Builds the branch surfaces and two closing triangles; dInsulationThickness grows both
	    /// radii, and the saddle edges by it times m_branch_Reducing.
	    /// </summary>
	    public List<ElementHolder> CreateBranch(double dInsulationThickness)
	    {
		    List<ElementHolder> geomElements = new List<ElementHolder>();

		    DPoint3d[] SaddleTeePoints = new DPoint3d[12];
		    DPoint3d SavePoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
		    double temp_run_diameter = m_main_Diameter * 0.5 + dInsulationThickness;
		    double temp_branch_diameter = m_branch_Diameter * 0.5 + dInsulationThickness;
		    double dX = 0.0;
		    double dY = 0.0;
		    double dZ = 0.0;

		    SaddleTeePoints[0] = DPoint3d.FromXYZ(dX, dY, dZ);

		    dX = m_branch_Length;

		    // Point 1 is the branch end's centre; with the non-eccentric rise (branch − main)/2
		    // its Z is 0, on the run axis.
		    dZ = -(m_branch_Rise + ((m_main_Diameter - m_branch_Diameter) / 2.0));
		    SaddleTeePoints[1] = DPoint3d.FromXYZ(dX, dY, dZ);
		    dZ = dZ + (m_branch_Diameter / 2.0) + dInsulationThickness;
		
            SaddleTeePoints[3] = DPoint3d.FromXYZ(dX, dY, dZ);

		    dZ = dZ - (m_branch_Diameter + 2.0 * dInsulationThickness);
		    SaddleTeePoints[5] = DPoint3d.FromXYZ(dX, dY, dZ);

		    // Half the saddle length; during normal geometry m_branch_Reducing is 0, so insulation
		    // adds nothing here.
		    double temp_saddle = m_saddle_Length / 2.0 + dInsulationThickness * m_branch_Reducing;

		    CalculateBranchFrontAndBackPoint(ref SaddleTeePoints[3], ref SaddleTeePoints[0],
									    temp_run_diameter, ref SaddleTeePoints[6], false);

		    SaddleTeePoints[6].Y = temp_saddle;

		    // Points 9 and 11 mirror 6 and 8 to the other saddle edge (−Y).
		    SaddleTeePoints[9] = SaddleTeePoints[6];
		    SaddleTeePoints[9].Y = 0.0 - temp_saddle;

		    CalculateBranchFrontAndBackPoint(ref SaddleTeePoints[5], ref SaddleTeePoints[0],
									    temp_run_diameter, ref SaddleTeePoints[8], true);

		    SaddleTeePoints[8].Y = temp_saddle;

		    SaddleTeePoints[11] = SaddleTeePoints[8];
		    SaddleTeePoints[11].Y = 0.0 - temp_saddle;

		    // Points 2 and 4 are the branch end's side points, one branch radius either side of
		    // its centre in Y.
		    SaddleTeePoints[2] = SaddleTeePoints[1];
		    SaddleTeePoints[2].Y = SaddleTeePoints[2].Y + temp_branch_diameter;

		    SaddleTeePoints[4] = SaddleTeePoints[1];
		    SaddleTeePoints[4].Y = SaddleTeePoints[4].Y - temp_branch_diameter;

		    // Points 7 and 10 lie on the run surface at each saddle edge, midway between the
		    // tangent points.
		    SaddleTeePoints[7] = DPoint3d.FromXYZ(temp_run_diameter, temp_saddle, 0.0);

		    SaddleTeePoints[10] = DPoint3d.FromXYZ(temp_run_diameter, 0.0 - temp_saddle, 0.0);
            int i;
		    // Maps the section frame into the model frame: (x, y, z) becomes (y + pipe/2, z, −x);
		    // e.g. point 7 with run radius 5, half saddle 4, pipe 20 becomes (14, 0, −5).
		    for (i = 0; i < 12; i++)
		    {
			    SavePoint = SaddleTeePoints[i];
			
			    // Shift the coordinate system
			    SaddleTeePoints[i].X = SavePoint.Y + (m_pipe_Length / 2.0);   // x = y + (length/2.0)
			    SaddleTeePoints[i].Y = SavePoint.Z;  //y = z
			    SaddleTeePoints[i].Z = 0.0 - SavePoint.X;   // z = -x
		
		    }

		    // Moves the branch end along the run by the run offset relative to the centred
		    // position; with run offset = (branch − saddle)/2, as non-eccentric defaults set it,
		    // the shift is 0.
		    dX = m_branch_Run + (m_saddle_Length - m_branch_Diameter) / 2.0;

            // Only branch-end points 1 to 5 move; points 6 to 11 stay on the saddle over the run.
            for (i = 1; i < 6; i++)
            {
                SaddleTeePoints[i].X = SaddleTeePoints[i].X - dX;
            }
		    // Create sketch cards - create lofting curves for *lofted branch pipe elements

		    // Arrange so that TRIANGLES are shown in correct proportion

            Bentley.Building.Mechanical.Components.ElementHolder bmElement;
            // Each triangle joins one branch-end point (top 3 or bottom 5) to its two matching
            // saddle tangent points.
            DPoint3d[] PointArray = new DPoint3d[3];
		    PointArray[0] = SaddleTeePoints[3];
		    PointArray[1] = SaddleTeePoints[6];
		    PointArray[2] = SaddleTeePoints[9];

		    bmElement = _app.CreateShapeElement(PointArray, -1); // TRIANGLES
		    geomElements.Add(bmElement);

		    PointArray[0] = SaddleTeePoints[5];
		    PointArray[1] = SaddleTeePoints[8];
		    PointArray[2] = SaddleTeePoints[11];

		    bmElement = _app.CreateShapeElement(PointArray, -1); // TRIANGLES
		    geomElements.Add(bmElement);
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;

            Bentley.Building.Mechanical.Components.ElementHolder[] boundary = new Bentley.Building.Mechanical.Components.ElementHolder[2];

            // Each loft joins one saddle-edge arc on the run (through 10 or 7) to one half of the
            // branch-end circle (through 4 or 2).
            boundary[0] = _app.CreateArcElementByPoints(SaddleTeePoints[9], SaddleTeePoints[10], SaddleTeePoints[11]); 
            boundary[1] = _app.CreateArcElementByPoints(SaddleTeePoints[3], SaddleTeePoints[4], SaddleTeePoints[5]); 
            
            gatheredElement.AddLoftingSurface(boundary[0], boundary[1], Bentley.Building.Mechanical.Components.BMdGraphicsType.NORMAL);
            boundary[0] = _app.CreateArcElementByPoints(SaddleTeePoints[6], SaddleTeePoints[7], SaddleTeePoints[8]);
            boundary[1] = _app.CreateArcElementByPoints(SaddleTeePoints[3], SaddleTeePoints[2], SaddleTeePoints[5]);
            gatheredElement.AddLoftingSurface(boundary[0], boundary[1], Bentley.Building.Mechanical.Components.BMdGraphicsType.NORMAL);

		    // The loft area is passed to CalculateOutsideSurfaceArea as well.
		    geomElements.Add(gatheredElement.Create());
		    CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            SetTypeAndSymbology(ref geomElements, BMdGraphicsType.NORMAL);
		
		    return (geomElements);
	    }

        /// <summary>
        /// Insulation is drawn only if it fits within the taper length and the branch length
        /// exceeds run radius plus insulation.
        /// </summary>
        public bool CheckInsulationThickness(double dInsulationThickness)
        {
            if (m_taper_Length < dInsulationThickness)
                return false;
            if (m_branch_Length <= (m_main_Diameter / 2.0 + dInsulationThickness))
                return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the run, cut and branch with every size grown by _insulationThickness, tagging
        /// all the results as insulation.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> geomElements = new List<ElementHolder>();

            BMechEndData runEnds = new BMechEndData();
            runEnds.Width = m_main_Diameter + _insulationThickness * 2.0;
            runEnds.Depth = runEnds.Width;
            runEnds.Shape = BMdEndShape.Circle;

            BMechEndData branchEnds;
            branchEnds = new BMechEndData();
            branchEnds.Width = m_run_Diameter + _insulationThickness * 2.0;
            branchEnds.Depth = branchEnds.Width;
            branchEnds.Shape = BMdEndShape.Circle;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;
          
           
            gatheredElement.AddSurface(runEnds, branchEnds, DPoint3d.Zero,       //EndShape
                                        BMdGraphicsType.INSULATION,         //FitTypes
                                        BMdComponentType.PIPE,          //BType
                                        m_pipe_Length);         //Length
         
            gatheredElement.Cursor.Location = DPoint3d.Zero;
            DPoint3d runCenter = gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location,
                                                                BMdCursorDirection.FRONT, runEnds.Width / 2);
            gatheredElement.SaveBodySet(runCenter);

            // Cosine of the angle set by how much the saddle exceeds the branch over the branch
            // length past the run surface; e.g. excess 3 over 4 gives 0.8, and a saddle equal to
            // the branch gives 1.
            double saddle_distance = m_saddle_Length - m_branch_Diameter; 
            double hypotenuse = m_branch_Length - m_main_Diameter / 2.0;
            m_branch_Reducing = Math.Cos(Math.Atan2(saddle_distance, hypotenuse));
			
			double BranchWidth = m_main_Diameter;  // branch diameter
            double dEccentricAngle = 0;                        // eccentric angle
            CalculateBranchCuttingSize(ref BranchWidth, ref dEccentricAngle, _insulationThickness);
            // Cut depth grows by twice the insulation scaled by m_branch_Reducing, matching the
            // saddle edges in CreateBranch.
            double cpaWid = m_saddle_Length + _insulationThickness * 2.0 * m_branch_Reducing;
            BMechEndData branchCutEnds = new BMechEndData();
            branchCutEnds.Width = BranchWidth;
            branchCutEnds.Depth = cpaWid;
            branchCutEnds.Shape = BMdEndShape.Rectangular;

            BMechEndData PipeCutEnds = new BMechEndData();
            PipeCutEnds.Width = BranchWidth;
            PipeCutEnds.Depth = cpaWid;
            PipeCutEnds.Shape = BMdEndShape.Rectangular;

            DPoint3d ptTemp;
            ptTemp = default(DPoint3d);
            // Keep point is raised by the insulation in Y and Z relative to the one in
            // Create3DElements.
            ptTemp = DPoint3d.FromXYZ(((Port)runPort).Location.x, ((Port)runPort).Location.y +  _insulationThickness, (m_main_Diameter / 2.0) +  _insulationThickness);
            gatheredElement.SaveBodySet (ptTemp);

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Rotate(BMdCursorDirection.FRONT, Math.PI / 2); //tee saddle
            // Here the eccentric angle turns the cursor before the cut is added, instead of
            // rotating finished elements as Create3DElements does.
            gatheredElement.Cursor.Rotate(BMdCursorDirection.TURNLEFT, dEccentricAngle);

            double BranchStart = m_saddle_Length * 0.5 + m_taper_Length;
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(BranchStart, 0.0, 0.0);

            DPoint3d savedPointAlongCpaAxis = DPoint3d.Zero;
            gatheredElement.AddSurface(branchCutEnds, PipeCutEnds, savedPointAlongCpaAxis,       //EndShape
                            BMdGraphicsType.NORMAL,         //FitTypes
                            BMdComponentType.ELBOW,          //BType
                            m_branch_Length);         //Length

            gatheredElement.SetCuttingToolSubsetKeepPoint(ptTemp);
            gatheredElement.SaveCuttingToolSet(gatheredElement.Cursor.Location);
            
            // Must follow the m_branch_Reducing assignment above, since CreateBranch reads it to
            // size the insulated saddle edges.
            geomElements.AddRange(CreateBranch(_insulationThickness));
            geomElements.Add(gatheredElement.Create());
       
            // Applied after CreateBranch marked its elements NORMAL, so every element returned
            // here gets the insulation type.
            if (geomElements != null)
                SetTypeAndSymbology(ref geomElements, BMdGraphicsType.INSULATION);
            return geomElements;
        }

        /// <summary>
        /// Two lines: run axis from main port to run port, and from the pipe middle to the branch
        /// port.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> geomElements = new List<ElementHolder>();

            geomElements.Add(_app.CreateLineElement(((Port)mainPort).Location, ((Port)runPort).Location));

            DPoint3d saTempBranchPt = DPoint3d.FromXYZ(m_taper_Length + m_saddle_Length * 0.5, 0.0, 0.0);
            geomElements.Add(_app.CreateLineElement(saTempBranchPt, ((Port)branchPort).Location));

            if (geomElements != null)
                SetTypeAndSymbology(ref geomElements, BMdGraphicsType.CENTERLINE);
            return geomElements;

        }
        /// <summary>
        /// Reads dimensions from the property object, clamps them into a consistent set, and writes
        /// each corrected value back.
        /// </summary>
        public void setFittingDefaults()
        {
            double dMinimumDiameter = 1;            

            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            m_pipe_Length = _bmECObject.GetDoubleValue("LENGTH");
            m_saddle_Length = _bmECObject.GetDoubleValue("SADDLE_LENGTH");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_branch_Run = _bmECObject.GetDoubleValue("RUN_OFFSET");
            m_branch_Rise = _bmECObject.GetDoubleValue("RISE_OFFSET");
            m_type = GetPropertyAsString("TYPE",false);
            // An empty TYPE counts as ECCENTRIC; after upper-casing, any other value takes the
            // centred branch path below.
            if (m_type == "")
                m_type = "ECCENTRIC";

            m_type = m_type.ToUpper();

            // Non-zero only while CreateInsulation runs.
            m_branch_Reducing = 0.0;

            // Diameters are held to at least 1.
            if (m_main_Diameter < dMinimumDiameter)
            {
                m_main_Diameter = dMinimumDiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // Run diameter is forced equal to main diameter.
            if (m_run_Diameter != m_main_Diameter)
            {
                m_run_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // Branch diameter is clamped to the range 1 to main diameter.
            if(m_branch_Diameter < dMinimumDiameter || m_branch_Diameter > m_main_Diameter)
            {
                if(m_branch_Diameter < dMinimumDiameter)
                    m_branch_Diameter = dMinimumDiameter;
                else 
                    m_branch_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // Non-eccentric types centre the branch: rise and run offsets are recomputed from the
            // diameters and the unclamped saddle length.
            if(!m_type.Equals("ECCENTRIC"))
            {
                m_branch_Rise = (m_branch_Diameter - m_main_Diameter) * 0.5;
                _bmECObject.SetDoubleValue("RISE_OFFSET", m_branch_Rise);

                m_branch_Run = (m_branch_Diameter - m_saddle_Length) *0.5;
                _bmECObject.SetDoubleValue("RUN_OFFSET", m_branch_Run);     
            }
                
            // Rise ends up in [branch − main, 0]; e.g. main 10, branch 6 allows −4 to 0.
            double default_rise = m_branch_Diameter - m_main_Diameter;

            if (m_branch_Rise < default_rise)
            {
                m_branch_Rise = default_rise;
                _bmECObject.SetDoubleValue("RISE_OFFSET", m_branch_Rise);
            }
            
            if(m_branch_Rise >0)
            {
                m_branch_Rise = 0.0;
                _bmECObject.SetDoubleValue("RISE_OFFSET", m_branch_Rise);
            }
            // Saddle is at least the branch diameter and pipe at least the saddle; saddle goes
            // first because the pipe check uses it.
            if(m_saddle_Length < m_branch_Diameter)
            {
                m_saddle_Length = m_branch_Diameter;
                _bmECObject.SetDoubleValue("SADDLE_LENGTH", m_saddle_Length);
            }
            if(m_pipe_Length < m_saddle_Length)
            {
                m_pipe_Length = m_saddle_Length;
                _bmECObject.SetDoubleValue("LENGTH", m_pipe_Length);
            }
            
            // Run offset ends up in [branch − saddle, 0], using the clamped saddle length.
            default_rise = m_branch_Diameter - m_saddle_Length;

            if(m_branch_Run < default_rise)
            {
                m_branch_Run = default_rise;
                _bmECObject.SetDoubleValue("RUN_OFFSET", m_branch_Run);
            }

            if(m_branch_Run > 0)
            {
                m_branch_Run = 0.0;
                _bmECObject.SetDoubleValue("RUN_OFFSET", m_branch_Run);
            }

            // Branch length is at least run radius + 1; e.g. main 10 gives 6.
            default_rise = m_main_Diameter * 0.5 + 1.0;
            if(m_branch_Length < default_rise)
            {
                m_branch_Length = default_rise;
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);

            }        

            // Taper is derived last from the clamped pipe and saddle lengths and written back as
            // TAPER_LENGTH.
            m_taper_Length = (m_pipe_Length - m_saddle_Length) * 0.5;
            _bmECObject.SetDoubleValue("TAPER_LENGTH", m_taper_Length);
        }
 
    }
}
