/*
 * Builds the geometry of a round HVAC saddle cross: a straight round main duct along +X with two
 * round branches leaving it, one toward -Z and one toward +Z. setFittingDefaults reads the sizes
 * from _bmECObject, clamps them and writes any corrected values back. Setup calls it, then places
 * the four ports and two saddle-centre placement points from those fields. Create3DElements runs
 * Setup, builds the main body with an oblong cutting tool at each saddle, and then appends the
 * lofted branch surfaces, optional insulation, end preps and centre lines. The other geometry
 * methods read the fields and port locations that Setup last filled, so Setup has to run before
 * they are called on their own.
 */
using System;
using System.Collections.Generic;
using BM = Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Four round ports, listed in a fixed order: main (ID 1), run (ID 2), branch 1 toward -Z (ID
    /// 3) and branch 2 toward +Z (ID 4). Setup and the placement-point list both rely on that
    /// order.
    /// </summary>
    public class HvacSaddleCross : HvacComponent
    {
        #region Private Members
        private bool m_initialized;

        private double m_main_Diameter;
        private double m_run_Diameter;
        private double m_branch1_Diameter;
        private double m_branch2_Diameter;
        private double m_pipe_Length;
        private double m_taper1_Length;
        private double m_taper2_Length;
        private double m_branch1_Length;
        private double m_branch2_Length;
        private double m_saddle1_Length;
        private double m_saddle2_Length;
        /// <summary>
        /// Run offsets shift each branch along the main duct inside its saddle. setFittingDefaults
        /// keeps them in the range [branch diameter - saddle length, 0].
        /// </summary>
        private double m_branch1_Run;
        private double m_branch2_Run;
        /// <summary>
        /// Rise offsets are always recomputed by setFittingDefaults as (branch diameter - main
        /// diameter) / 2, whatever value was read.
        /// </summary>
        private double m_branch1_Rise;
        private double m_branch2_Rise;

        /// <summary>
        /// Set by setFittingDefaults only when both branches match the main diameter within 0.01
        /// and both tapers are equal and longer than 0.01. It then selects the simpler main-body
        /// path in Create3DElements and CreateInsulation.
        /// </summary>
        private bool m_fullSaddle;
        /// <summary>
        /// Cosine factors that scale insulation thickness along each saddle's length. They are
        /// reset to 0 by setFittingDefaults and filled in only by CreateInsulation.
        /// </summary>
        private double m_branch1_Reducing;
        private double m_branch2_Reducing;
        #endregion

        /// <summary>
        /// Working references to the ports in _ports. Setup reassigns them from the list after
        /// base.Setup.
        /// </summary>
        protected RoundGasPort mainPort = null;
        protected RoundGasPort runPort = null;
        protected RoundGasPort branchPortBottom = null;
        protected RoundGasPort branchPortTop = null;

        /// <summary>
        /// Creates the four ports with fixed IDs and names. They are added to _ports in the index
        /// order Setup later reads back.
        /// </summary>
        public HvacSaddleCross()
        {
            _discipline = (ushort)BMdDiscipline.Mechanical;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPortBottom = new RoundGasPort();
            branchPortBottom.ID = 3;
            branchPortBottom.Name = "BRANCH1_PORT";

            branchPortTop = new RoundGasPort();
            branchPortTop.ID = 4;
            branchPortTop.Name = "BRANCH2_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPortBottom);
            _ports.Add(branchPortTop);
        }

        /// <summary>
        /// Fills the size fields, then lays out the ports in local coordinates. The main port sits
        /// at the origin and the run port at (LENGTH, 0, 0), with the branches offset from them. It
        /// then rebuilds the placement points.
        /// </summary>
        public override void Setup()
        {
            surfaceArea = 0.0;

            if (!m_initialized)
                m_initialized = true;

            base.Setup();

            // The references are re-read after base.Setup. Run and branch references are refreshed
            // only when exactly four ports are present; otherwise the earlier references are kept.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count == 4)
            {
                runPort = _ports[1] as RoundGasPort;
                branchPortBottom = _ports[2] as RoundGasPort;
                branchPortTop = _ports[3] as RoundGasPort;
            }
            
            // This must run before any port is placed, because every location and diameter below
            // comes from the fields it sets.
            setFittingDefaults();

            if (null != mainPort)
            {
                // The main port faces -X and the run port faces +X, so the two ends point away
                // from each other along the duct axis.
                mainPort.Location = Geometry.DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = Geometry.DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = Geometry.DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Diameter = m_main_Diameter;
            }

            if (null != runPort)
            {
                // The run port sits at the far end of the duct, a full pipe length from the main
                // port.
                runPort.Location = Geometry.DPoint3d.FromXYZ(m_pipe_Length, 0, 0);
                runPort.Orientation = Geometry.DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = Geometry.DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Diameter = m_run_Diameter;
            }

            // The cursor is turned 90 degrees about U. Its first orientation column becomes the
            // port Direction and its third becomes the port Orientation.
            BMCursor bmCursor = new BMCursor();
            bmCursor.Rotate(BMdCursorDirection.U, 90.0 * Math.PI / 180.0);

            Geometry.DVector3d normal = bmCursor.Orientation.GetColumn(0);
            Geometry.DVector3d direction = bmCursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            normal.NormalizeInPlace();
            
            Geometry.DPoint3d newXYZ = Geometry.DPoint3d.FromXYZ(0, 0, 0);
            // The X position centres branch 1 inside saddle 1. For example, with pipe 20, saddle 8
            // (so taper 6) and branch diameter 6, the run offset may range from -2 to 0. An offset
            // of 0 gives X = 3 + 6 - 0 = 9, so the branch spans 6 to 12, flush with the saddle
            // start. An offset of -2 gives X = 11, so the branch spans 8 to 14, flush with the
            // saddle end.
            newXYZ.X = m_branch1_Diameter * 0.5 + m_taper1_Length - m_branch1_Run;
            // Because setFittingDefaults sets the rise to (branch - main) / 2, this Y always works
            // out to 0 after Setup.
            newXYZ.Y = (m_branch1_Diameter - m_main_Diameter) * 0.5 - m_branch1_Rise;
            newXYZ.Z = -m_branch1_Length;

            if (null != branchPortBottom)
            {
                branchPortBottom.Location = newXYZ;
                branchPortBottom.Orientation = direction;
                branchPortBottom.Direction = normal;
                branchPortBottom.Diameter = m_branch1_Diameter;
            }

            // A fresh cursor is used so the -90 degree turn starts from the default orientation
            // and not from the previous +90 degree turn.
            bmCursor = new BMCursor();
            bmCursor.Rotate(BMdCursorDirection.U, -90.0 * Math.PI / 180.0);
            normal = bmCursor.Orientation.GetColumn(0);
            direction = bmCursor.Orientation.GetColumn(2);
            direction.NormalizeInPlace();
            normal.NormalizeInPlace();

            newXYZ.X = m_branch2_Diameter * 0.5 + m_taper2_Length - m_branch2_Run;
            newXYZ.Y = (m_branch2_Diameter - m_main_Diameter) * 0.5 - m_branch2_Rise;
            // Branch 2 mirrors branch 1 across the XY plane, so its end lies at +BRANCH2_LENGTH on
            // Z.
            newXYZ.Z = m_branch2_Length;
            if (null != branchPortTop)
            {
                branchPortTop.Location = newXYZ;
                branchPortTop.Orientation = direction;
                branchPortTop.Direction = normal;
                branchPortTop.Diameter = m_branch2_Diameter;
            }

            // There are six placement points: the four ports in the same order as _ports, then the
            // two saddle centres on the duct axis.
            _placementPoints.Clear();
            PlacementPoint pt = new PlacementPoint(mainPort);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            pt = new PlacementPoint(runPort);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            pt = new PlacementPoint(branchPortBottom);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            pt = new PlacementPoint(branchPortTop);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            // taper1 + saddle1 / 2 equals LENGTH / 2, because taper1 is (LENGTH - saddle1) / 2.
            // Both saddle-centre points therefore fall at the middle of the duct.
            newXYZ = Geometry.DPoint3d.FromXYZ(m_saddle1_Length * 0.5 + m_taper1_Length, 0, 0);
            pt = new PlacementPoint(newXYZ);
            pt.IsPort = false;
            _placementPoints.Add(pt);

            newXYZ = Geometry.DPoint3d.FromXYZ(m_saddle2_Length * 0.5 + m_taper2_Length, 0, 0);
            pt = new PlacementPoint(newXYZ);
            pt.IsPort = false;
            _placementPoints.Add(pt);

        }

        /// <summary>
        /// Works out the oblong width and tilt angle of a branch cutting tool. It finds the two
        /// points where lines from the top and bottom of the branch end touch the main-duct circle
        /// of radius main/2 + insulation. The width is the distance between those touch points. The
        /// incoming dWidth value is overwritten.
        /// </summary>
        private void CalculateBranchCuttingSize(ref double dWidth, ref double dEccAng, 
                                                double dLength, double dDiameter, double dRise, double dInsulation)
        {
            Geometry.DPoint3d[] pnts = new Geometry.DPoint3d[5];

            double radius = m_main_Diameter * 0.5 + dInsulation; 
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            pnts[0] = Geometry.DPoint3d.FromXYZ(x, y, z);

            x = dLength;
            // With the rise that setFittingDefaults imposes, this reduces to branch/2 +
            // insulation. pnts[1] is then the top of the branch end and pnts[2], below it, is the
            // bottom.
            z = dDiameter - dRise - radius + dInsulation * 2.0;
            pnts[1] = Geometry.DPoint3d.FromXYZ(x, y, z);

            z -= dDiameter + dInsulation * 2.0; 
            pnts[2] = Geometry.DPoint3d.FromXYZ(x, y, z);

            CalculateBranchFrontAndBackPoint(ref pnts[1], ref pnts[0], radius, ref pnts[3], false);
            // Both touch points get the same Y, so the distance below depends only on their X and
            // Z.
            pnts[3].Y = (dLength) * 0.5 + dInsulation;

            CalculateBranchFrontAndBackPoint(ref pnts[2], ref pnts[0], radius, ref pnts[4], true);
            pnts[4].Y = dLength * 0.5 + dInsulation;

            dWidth = pnts[4].Distance(ref pnts[3]);

            x = pnts[3].X - pnts[4].X;
            z = pnts[3].Z - pnts[4].Z;
            // The angle comes from atan2 of the X and Z differences between the touch points. It
            // is forced to 0 when the two points share the same Z.
            if (Math.Abs(z) > 0.0)
            {
                dEccAng = Math.Atan2(x, z);
            }
            else
                dEccAng = 0.0;
        }

        /// <summary>
        /// Returns the tangent point on a circle of radius dRadius, centred at ptsCenter in the XZ
        /// plane, as seen from ptsPoint. bNegate picks the tangent on the other side. The result
        /// carries Y = 0 and has X and Z relative to the centre, so callers pass the origin as the
        /// centre.
        /// </summary>
        private void CalculateBranchFrontAndBackPoint(ref Geometry.DPoint3d ptsPoint, ref Geometry.DPoint3d ptsCenter, double dRadius,
                                                    ref Geometry.DPoint3d ptsTPoint, bool bNegate)
        {
            double angle = 0.0;
            double deltaX = ptsPoint.X - ptsCenter.X;
            double deltaZ = ptsPoint.Z - ptsCenter.Z;

            // When the point lies on or inside the circle there is no tangent, and the result
            // falls back to (0, 0, dRadius).
            double dist = Math.Sqrt(deltaX * deltaX + deltaZ * deltaZ);
            if (dist > dRadius)
            {
                // The tangent angle is theta, where cos theta = r / d. For example, d = 10 and r =
                // 5 give m = sqrt(75) / 5 ≈ 1.732, so the angle is atan(m) = 60 degrees.
                double m = Math.Sqrt(dist * dist - dRadius * dRadius) / dRadius;
                angle = Math.Atan(m);

                if (bNegate)
                    angle *= -1;

                // The centre-to-point vector is rotated by that angle, then rescaled to length
                // dRadius, which puts the result on the circle at the tangent contact.
                double x2 = deltaX * Math.Cos(angle) - deltaZ * Math.Sin(angle);
                double z2 = deltaZ * Math.Cos(angle) + deltaX * Math.Sin(angle);

                m = Math.Sqrt(x2 * x2 + z2 * z2);

                x2 = (x2 / m) * dRadius;
                z2 = (z2 / m) * dRadius;

                ptsTPoint = Geometry.DPoint3d.FromXYZ(x2, 0.0, z2);
            }
            else
                ptsTPoint = Geometry.DPoint3d.FromXYZ(0.0, 0.0, dRadius);
        }

        /// <summary>
        /// Assembles the whole fitting: the main body with its saddle cuts, both branch surfaces,
        /// optional insulation, HVAC end preps and centre lines. Setup runs first so all fields and
        /// port locations are current.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> eLst = new List<ElementHolder>();
            Setup();

            BMechEndData ped0 = new BMechEndData();
            ped0.Width = m_main_Diameter;
            ped0.Depth = ped0.Width;
            ped0.Shape = BMdEndShape.Round;

            BMechEndData ped1 = new BMechEndData();
            ped1.Width = m_run_Diameter;
            ped1.Depth = ped1.Width;
            ped1.Shape = BMdEndShape.Round;

            BMGatheredElement gatheredElement1 = _app.CreateGatheredElement();
            gatheredElement1.isHVAC = true;

            gatheredElement1.Cursor.Initialize();
            gatheredElement1.Cursor.Location = Geometry.DPoint3d.Zero;

            // For a full saddle, only the two taper segments at each end of the duct are drawn
            // here. The span between them is not part of this gathered element.
            if (m_fullSaddle)
            {
                gatheredElement1.AddSurface(ped0, ped1, Geometry.DPoint3d.Zero, BMdGraphicsType.Simple, 
                                            BMdComponentType.None, m_taper1_Length);

                gatheredElement1.Cursor.Location = Geometry.DPoint3d.FromXYZ(m_pipe_Length - m_taper2_Length, 0.0, 0.0);
                gatheredElement1.AddSurface(ped0, ped1, Geometry.DPoint3d.Zero, BMdGraphicsType.Simple, 
                                            BMdComponentType.None, m_taper2_Length);

                eLst.Add(gatheredElement1.Create());
                CalculateOutsideSurfaceArea(gatheredElement1.SurfaceArea);
            }
            else
            {
                double length = m_pipe_Length;
                // When both tapers are under 0.001, the saddles cover the whole duct. The body is
                // then started 0.0005 before the origin and made 0.001 longer, so it overhangs
                // each end by 0.0005.
                if ((m_taper1_Length < 0.001) && (m_taper2_Length < 0.001))
                {
                    gatheredElement1.Cursor.Location = Geometry.DPoint3d.FromXYZ(-0.0005, 0.0, 0.0);
                    length += 0.001;
                }
                gatheredElement1.AddSurface(ped0, ped1, Geometry.DPoint3d.Zero, BMdGraphicsType.Simple, 
                                             BMdComponentType.None, length);

                gatheredElement1.Cursor.Location = Geometry.DPoint3d.Zero;
                // The body-set point is offset half the main width from the origin along the
                // cursor's U direction.
                Geometry.DPoint3d org = gatheredElement1.Cursor.TranslatePointByDirection(gatheredElement1.Cursor.Location, 
                                                                                             BMdCursorDirection.U, ped0.Width * 0.5);
               
                gatheredElement1.SaveBodySet(org, 0);

                double width = m_main_Diameter;
                double rotAng = 0.0;
                // The saddle 1 cutting tool uses the tangent-based width, with no insulation.
                CalculateBranchCuttingSize(ref width, ref rotAng, m_branch1_Length, m_branch1_Diameter, m_branch1_Rise, 0.0);

                BMechEndData ped4 = new BMechEndData();
                ped4.Width = width;
                ped4.Depth = m_saddle1_Length;
                ped4.Shape = BMdEndShape.Oblong;
                BMechEndData ped5 = new BMechEndData();
                ped5.Width = width;
                ped5.Depth = m_saddle1_Length;
                ped5.Shape = BMdEndShape.Oblong;

                Geometry.DPoint3d csTopLeft;
                
                // The cursor is reset, turned 90 degrees about U to match branch 1's port frame,
                // then tilted by the computed angle about R.
                gatheredElement1.Cursor.Initialize();
                gatheredElement1.Cursor.Rotate(BMdCursorDirection.U, 90.0 * Math.PI / 180.0);
                gatheredElement1.Cursor.Rotate(BMdCursorDirection.R, rotAng);

                // This X is the saddle centre, LENGTH / 2, where the oblong TJoint tool of depth
                // SADDLE1_LENGTH is extruded BRANCH1_LENGTH along the branch.
                double dX = m_saddle1_Length * 0.5 + m_taper1_Length;
                gatheredElement1.Cursor.Location = Geometry.DPoint3d.FromXYZ(dX, 0.0, 0.0);
                Geometry.DPoint3d leftBottomPnt = Geometry.DPoint3d.Zero;

                gatheredElement1.AddSurface(ped4, ped5, leftBottomPnt, BMdGraphicsType.Simple, 
                                            BMdComponentType.TJoint, m_branch1_Length);

                // The keep point is taken on the main duct's -Y side, at the main port's X.
                Geometry.DPoint3d loc = mainPort.Location;
                csTopLeft = Geometry.DPoint3d.FromXYZ(loc.X, mainPort.Location.Y - m_main_Diameter / 2.0, mainPort.Location.Z);
                gatheredElement1.SetCuttingToolSubsetKeepPoint(csTopLeft, 0);

                loc = runPort.Location;
                // The cutting-tool-set point is on the run end's +Y side.
                Geometry.DPoint3d runTop = Geometry.DPoint3d.FromXYZ(loc.X, runPort.Location.Y + m_run_Diameter / 2.0, runPort.Location.Z);
                gatheredElement1.SaveCuttingToolSet(runTop, 0);

                // width and rotAng are reset before the second call; the second call overwrites
                // both.
                width = m_main_Diameter;
                rotAng = 0.0;
                CalculateBranchCuttingSize(ref width, ref rotAng, m_branch2_Length, m_branch2_Diameter, m_branch2_Rise, 0.0);

                ped4.Width = width;
                ped4.Depth = m_saddle2_Length;
                ped4.Shape = BMdEndShape.Oblong;
                ped5.Width = width;
                ped5.Depth = m_saddle2_Length;
                ped5.Shape = BMdEndShape.Oblong;
               
                gatheredElement1.Cursor.Initialize();
                // The saddle 2 tool mirrors saddle 1: -90 degrees about U and the negated tilt
                // angle.
                gatheredElement1.Cursor.Rotate(BMdCursorDirection.U, -90.0 * Math.PI / 180.0);
                gatheredElement1.Cursor.Rotate(BMdCursorDirection.R, -rotAng);

                dX = m_saddle2_Length * 0.5 + m_taper2_Length;
                gatheredElement1.Cursor.Location = Geometry.DPoint3d.FromXYZ(dX, 0.0, 0.0);
                leftBottomPnt = Geometry.DPoint3d.Zero;

                gatheredElement1.AddSurface(ped4, ped5, leftBottomPnt, BMdGraphicsType.Simple, 
                                            BMdComponentType.TJoint, m_branch2_Length);

                loc = mainPort.Location;
                csTopLeft = Geometry.DPoint3d.FromXYZ(loc.X, mainPort.Location.Y - m_main_Diameter / 2.0, mainPort.Location.Z);
                gatheredElement1.SetCuttingToolSubsetKeepPoint(csTopLeft, 0);

                Geometry.DPoint3d cscent = Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                gatheredElement1.SaveCuttingToolSet(cscent, 0);

                loc = mainPort.Location;
                // The final body-set point lies 0.75 main diameters above the main port in Y.
                Geometry.DPoint3d bodytop = Geometry.DPoint3d.FromXYZ(loc.X, mainPort.Location.Y + (m_main_Diameter * 0.75), mainPort.Location.Z);
                gatheredElement1.SaveBodySet(bodytop, 0);

                eLst.Add(gatheredElement1.Create());
                CalculateOutsideSurfaceArea(gatheredElement1.SurfaceArea);
            }

            // Branch surfaces are built with zero insulation here. Because m_branch*_Reducing is
            // multiplied by that zero, the reset values from setFittingDefaults have no effect.
            eLst.AddRange(CreateBranch1(0.0));
            eLst.AddRange(CreateBranch2(0.0));

            SetTypeAndSymbology(ref eLst, BMdGraphicsType.Simple);
            
            // Insulation is added only when a thickness is set and it fits the fitting's tapers
            // and branch lengths.
            if (_insulationThickness != 0.0 && CheckInsulationThickness(_insulationThickness))
            {
                List<ElementHolder> eLstInsulation = CreateInsulation();

                if (null != eLstInsulation)
                {
                    eLst.AddRange(eLstInsulation);
                }// insulation != null
            }//insulation != 0.0

            eLst.AddRange(CreateHvacEndPreps());
            eLst.AddRange(CreateCenterLine());

            return eLst;
        }

        /// <summary>
        /// Builds branch 1's outer surface as two lofts. Each loft runs from a saddle-end arc on
        /// the main duct to half of the branch-end circle, and two flat triangles close the top and
        /// bottom. Points are first laid out with local X along the branch and Z across it, then
        /// mapped to the fitting frame. dInsulationThickness inflates every radius, so the same
        /// routine also builds the insulation shell.
        /// </summary>
        public List<ElementHolder> CreateBranch1(double dInsulationThickness)
        {
            List<ElementHolder> eLst = new List<ElementHolder>();

            Geometry.DPoint3d[] pnts = new Geometry.DPoint3d[12];
            Geometry.DPoint3d delta;
            delta = Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            double radius = m_main_Diameter * 0.5 + dInsulationThickness;
            double radius2 = m_branch1_Diameter * 0.5 + dInsulationThickness;

            double x = 0;
            double y = 0;
            double z = 0;

            pnts[0] = Geometry.DPoint3d.FromXYZ(x, y, z);

            x = m_branch1_Length;
            // With the rise set by setFittingDefaults, this z is 0, so pnts[1] is the branch-end
            // centre at distance BRANCH1_LENGTH.
            z = -(m_branch1_Rise + (m_main_Diameter - m_branch1_Diameter) * 0.5);

            pnts[1] = Geometry.DPoint3d.FromXYZ(x, y, z);

            // pnts[3] and pnts[5] are the top and bottom of the branch end circle, each
            // insulation-thick outside it.
            z += (m_branch1_Diameter * 0.5 + dInsulationThickness);
            pnts[3] = Geometry.DPoint3d.FromXYZ(x, y, z);

            z -= (m_branch1_Diameter + dInsulationThickness * 2.0);
            pnts[5] = Geometry.DPoint3d.FromXYZ(x, y, z);

            // side is the half-length of the saddle footprint on the main duct. With insulation it
            // grows by the thickness scaled by the cosine factor that CreateInsulation set.
            double side = m_saddle1_Length * 0.5 + dInsulationThickness * m_branch1_Reducing;

            // pnts[6] and pnts[8] are the upper and lower tangent points on the main circle.
            // pnts[9] and pnts[11] repeat them at the opposite saddle end.
            CalculateBranchFrontAndBackPoint(ref pnts[3], ref pnts[0], radius, ref pnts[6], false);
            pnts[6].Y = side;
            pnts[9] = pnts[6]; pnts[9].Y = -side;

            CalculateBranchFrontAndBackPoint(ref pnts[5], ref pnts[0], radius, ref pnts[8], true);
            pnts[8].Y = side; 
            pnts[11] = pnts[8]; pnts[11].Y = -side;

            // pnts[2] and pnts[4] lie on the branch-end circle, one radius either side of the
            // centre. With 3 and 5, they define the two half-circles of the branch end.
            pnts[2] = pnts[1];
            pnts[2].Y += radius2;

            pnts[4] = pnts[1];
            pnts[4].Y -= radius2;

            // pnts[7] and pnts[10] sit on the main-duct surface facing the branch, at each saddle
            // end. They are the middle points of the saddle-end arcs.
            pnts[7] = Geometry.DPoint3d.FromXYZ(radius, side, 0.0);
            pnts[10] = Geometry.DPoint3d.FromXYZ(radius, -side, 0.0);

            //rotate the X axis to -Z axis
            for (int i = 0; i < 12; ++i)
            {
                delta = pnts[i];

                // The mapping (x, y, z) -> (y + LENGTH/2, z, -x) sends the branch axis to -Z and
                // centres the saddle at the duct middle.
                pnts[i].X = delta.Y + m_pipe_Length * 0.5;
                pnts[i].Y = delta.Z;
                pnts[i].Z = -delta.X;
            }

            // Only the branch-end points 1 to 5 are shifted along the duct, so the branch end
            // moves within the saddle while the footprint points 6 to 11 stay centred. This X
            // matches branchPortBottom's X from Setup: LENGTH/2 - run - (saddle - branch)/2.
            double dout = m_branch1_Run + (m_saddle1_Length - m_branch1_Diameter) * 0.5;
            for (int i = 1; i < 6; ++i)
                pnts[i].X -= dout;

            ElementHolder eH;
            
            Geometry.DPoint3d[] pnts2 = new Geometry.DPoint3d[3];
            // Flat triangles close the gap between each branch-end extreme and the two saddle-end
            // tangent points.
            pnts2[0] = pnts[3]; pnts2[1] = pnts[6]; pnts2[2] = pnts[9];
            
            eH = _app.CreateShapeElement(pnts2, -1);
            eLst.Add(eH);

            pnts2[0] = pnts[5]; pnts2[1] = pnts[8]; pnts2[2] = pnts[11];
            eH = _app.CreateShapeElement(pnts2, -1);
            eLst.Add(eH);

            BMGatheredElement gatheredElement0 = _app.CreateGatheredElement();
            gatheredElement0.isHVAC = true;
            
            ElementHolder[] eHolder = new ElementHolder[2];
            // The -side saddle arc lofts to the branch half-circle through pnts[4], and the +side
            // arc lofts to the one through pnts[2].
            eHolder[0] = _app.CreateArcElementByPoints(pnts[9], pnts[10], pnts[11]);
            eHolder[1] = _app.CreateArcElementByPoints(pnts[3], pnts[4], pnts[5]);
            gatheredElement0.AddLoftingSurface(eHolder[0], eHolder[1], BMdGraphicsType.Simple);            
            
            eHolder[0] = _app.CreateArcElementByPoints(pnts[6], pnts[7], pnts[8]);
            eHolder[1] = _app.CreateArcElementByPoints(pnts[3], pnts[2], pnts[5]);
            gatheredElement0.AddLoftingSurface(eHolder[0], eHolder[1], BMdGraphicsType.Simple);

            // The lofted surface's area is added to the running surfaceArea.
            eLst.Add(gatheredElement0.Create());
            CalculateOutsideSurfaceArea(gatheredElement0.SurfaceArea);
            
            SetTypeAndSymbology(ref eLst, BMdGraphicsType.Simple);

            return eLst;
        }

        /// <summary>
        /// Same construction as CreateBranch1, for branch 2 and its saddle. The only difference is
        /// that the axis is mapped to +Z instead of -Z.
        /// </summary>
        public List<ElementHolder> CreateBranch2(double dInsulationThickness)
        {
            List<ElementHolder> eLst = new List<ElementHolder>();

            Geometry.DPoint3d[] pnts = new Geometry.DPoint3d[12];
            Geometry.DPoint3d delta;
            delta = Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            double radius = m_main_Diameter * 0.5 + dInsulationThickness;
            double radius2 = m_branch2_Diameter * 0.5 + dInsulationThickness;

            double x = 0;
            double y = 0;
            double z = 0;

            pnts[0] = Geometry.DPoint3d.FromXYZ(x, y, z);

            x = m_branch2_Length;
            z = -(m_branch2_Rise + (m_main_Diameter - m_branch2_Diameter) * 0.5);

            pnts[1] = Geometry.DPoint3d.FromXYZ(x, y, z);

            z += (m_branch2_Diameter * 0.5 + dInsulationThickness);
            pnts[3] = Geometry.DPoint3d.FromXYZ(x, y, z);

            z -= (m_branch2_Diameter + dInsulationThickness * 2.0);
            pnts[5] = Geometry.DPoint3d.FromXYZ(x, y, z);

            double side = m_saddle2_Length * 0.5 + dInsulationThickness * m_branch2_Reducing;

            CalculateBranchFrontAndBackPoint(ref pnts[3], ref pnts[0], radius, ref pnts[6], false);
            pnts[6].Y = side;
            pnts[9] = pnts[6]; pnts[9].Y = -side;

            CalculateBranchFrontAndBackPoint(ref pnts[5], ref pnts[0], radius, ref pnts[8], true);
            pnts[8].Y = side;
            pnts[11] = pnts[8]; pnts[11].Y = -side;

            pnts[2] = pnts[1];
            pnts[2].Y += radius2;

            pnts[4] = pnts[1];
            pnts[4].Y -= radius2;

            pnts[7] = Geometry.DPoint3d.FromXYZ(radius, side, 0.0);
            pnts[10] = Geometry.DPoint3d.FromXYZ(radius, -side, 0.0);

            //rotate the X axis to Z axis
            for (int i = 0; i < 12; ++i)
            {
                delta = pnts[i];

                // Here Z keeps the sign of the branch-axis coordinate, which places this branch on
                // the +Z side, matching branchPortTop.
                pnts[i].X = delta.Y + m_pipe_Length * 0.5;
                pnts[i].Y = delta.Z;
                pnts[i].Z = delta.X;
            }

            double dout = m_branch2_Run + (m_saddle2_Length - m_branch2_Diameter) * 0.5;
            for (int i = 1; i < 6; ++i)
                pnts[i].X -= dout;

            ElementHolder eH;

            Geometry.DPoint3d[] pnts2 = new Geometry.DPoint3d[3];
            pnts2[0] = pnts[3]; pnts2[1] = pnts[6]; pnts2[2] = pnts[9];
            
            eH = _app.CreateShapeElement(pnts2, -1);
            eLst.Add(eH);

            pnts2[0] = pnts[5]; pnts2[1] = pnts[8]; pnts2[2] = pnts[11];
            eH = _app.CreateShapeElement(pnts2, -1);
            eLst.Add(eH);

            BMGatheredElement gatheredElement0 = _app.CreateGatheredElement();
            gatheredElement0.isHVAC = true;
            
            ElementHolder[] eHolder = new ElementHolder[2];
            eHolder[0] = _app.CreateArcElementByPoints(pnts[9], pnts[10], pnts[11]);
            eHolder[1] = _app.CreateArcElementByPoints(pnts[3], pnts[4], pnts[5]);
            gatheredElement0.AddLoftingSurface(eHolder[0], eHolder[1], BMdGraphicsType.Simple);            
            
            eHolder[0] = _app.CreateArcElementByPoints(pnts[6], pnts[7], pnts[8]);
            eHolder[1] = _app.CreateArcElementByPoints(pnts[3], pnts[2], pnts[5]);
            gatheredElement0.AddLoftingSurface(eHolder[0], eHolder[1], BMdGraphicsType.Simple);

            eLst.Add(gatheredElement0.Create());
            CalculateOutsideSurfaceArea(gatheredElement0.SurfaceArea);
            
            SetTypeAndSymbology(ref eLst, BMdGraphicsType.Simple);

            return eLst;
        }
                
        /// <summary>
        /// Rejects an insulation thickness larger than either taper, or one that would reach the
        /// end of either branch. For example, with main 10, a branch length of 5.1 (the minimum
        /// setFittingDefaults allows) fails for any thickness of 0.1 or more.
        /// </summary>
        public bool CheckInsulationThickness(double dInsulationThickness)
        {
            if (m_taper1_Length < dInsulationThickness)
                return false;

            if (m_taper2_Length < dInsulationThickness)
                return false;

            if (m_branch1_Length <= (m_main_Diameter * 0.5 + dInsulationThickness))
                return false;

            if (m_branch2_Length <= (m_main_Diameter * 0.5 + dInsulationThickness))
                return false;

            return true;
        }

        /// <summary>
        /// Builds the insulation shell. It follows the same steps as the main body in
        /// Create3DElements, with the round ends and oblong saddle tools enlarged by the insulation
        /// thickness. It then adds both branch surfaces built with that thickness and gives
        /// everything single symbology.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> eLst = new List<ElementHolder>();
            BMechEndData bmechEnd0 = new BMechEndData();
            bmechEnd0.Width = m_main_Diameter + _insulationThickness * 2.0;
            bmechEnd0.Depth = bmechEnd0.Width;
            bmechEnd0.Shape = BMdEndShape.Round;

            BMechEndData bmechEnd1 = new BMechEndData();
            bmechEnd1.Width = m_run_Diameter + _insulationThickness * 2.0;
            bmechEnd1.Depth = bmechEnd1.Width;
            bmechEnd1.Shape = BMdEndShape.Round;

            // The cosine factor comes from the angle between the saddle overhang and the branch
            // length beyond the main radius. For example, saddle 8, branch 6, branch length 15 and
            // main 10 give atan2(2, 10) ≈ 0.197 rad, so the factor is ≈ 0.981. A saddle equal to
            // the branch diameter gives a factor of 1.
            double delta = m_saddle1_Length - m_branch1_Diameter;
            double width = m_branch1_Length - m_main_Diameter * 0.5;
            m_branch1_Reducing = Math.Cos(Math.Atan2(delta, width));

            delta = m_saddle2_Length - m_branch2_Diameter;
            width = m_branch2_Length - m_main_Diameter * 0.5;
            m_branch2_Reducing = Math.Cos(Math.Atan2(delta, width));

            BMGatheredElement gatheredElement0 = _app.CreateGatheredElement();
            
            gatheredElement0.Cursor.Initialize();
            gatheredElement0.Cursor.Location = Geometry.DPoint3d.Zero;
            if (m_fullSaddle)
            {
                gatheredElement0.AddSurface(bmechEnd0, bmechEnd1, Geometry.DPoint3d.Zero, BMdGraphicsType.Simple, 
                                            BMdComponentType.None, m_taper1_Length);

                gatheredElement0.Cursor.Location = Geometry.DPoint3d.FromXYZ(m_pipe_Length - m_taper2_Length, 0.0, 0.0);
                gatheredElement0.AddSurface(bmechEnd0, bmechEnd1, Geometry.DPoint3d.Zero, BMdGraphicsType.Simple, 
                                            BMdComponentType.None, m_taper2_Length);
                eLst.Add(gatheredElement0.Create());
            }
            else
            {
                double length = m_pipe_Length;
                // This uses the same 0.0005 overhang at each end as the bare body when the saddles
                // span the whole duct.
                if ((m_taper1_Length < 0.001) && (m_taper2_Length < 0.001))
                {
                    gatheredElement0.Cursor.Location = Geometry.DPoint3d.FromXYZ(-0.0005, 0.0, 0.0);
                    length += 0.001;
                }

                gatheredElement0.AddSurface(bmechEnd0, bmechEnd1, Geometry.DPoint3d.Zero, BMdGraphicsType.SingleSymbology, 
                                            BMdComponentType.None, length);

                gatheredElement0.Cursor.Location = Geometry.DPoint3d.Zero;
                Geometry.DPoint3d org = gatheredElement0.Cursor.TranslatePointByDirection(gatheredElement0.Cursor.Location, 
                                                                                            BMdCursorDirection.U, bmechEnd0.Width * 0.5);

                gatheredElement0.SaveBodySet(org, 0);

                width = m_main_Diameter;
                double rotAng = 0.0;

                CalculateBranchCuttingSize(ref width, ref rotAng, m_branch1_Length, m_branch1_Diameter, m_branch1_Rise, _insulationThickness);

                BMechEndData ped0 = new BMechEndData();
                ped0.Width = width;
                // The oblong tool grows along the saddle by twice the thickness scaled by the
                // cosine factor, while its width already includes the thickness from
                // CalculateBranchCuttingSize.
                ped0.Depth = m_saddle1_Length + _insulationThickness * 2.0 * m_branch1_Reducing;
                ped0.Shape = BMdEndShape.Oblong;
                BMechEndData ped1 = new BMechEndData();
                ped1.Width = width;
                ped1.Depth = m_saddle1_Length + _insulationThickness * 2.0 * m_branch1_Reducing;
                ped1.Shape = BMdEndShape.Oblong;

                Geometry.DPoint3d csTopLeft;

                csTopLeft = new Geometry.DPoint3d();
                // The body-set point lies at the run end, outside the insulated main duct in both
                // Y and Z.
                double y = runPort.Location.y + _insulationThickness;
                double z = m_main_Diameter / 2.0 + _insulationThickness;
                csTopLeft = Geometry.DPoint3d.FromXYZ(runPort.Location.x, y, z);
                gatheredElement0.SaveBodySet(csTopLeft, 0);

                gatheredElement0.Cursor.Initialize();
                gatheredElement0.Cursor.Rotate(BMdCursorDirection.U, 90.0 * Math.PI / 180.0);
                gatheredElement0.Cursor.Rotate(BMdCursorDirection.R, rotAng);

                double dX = m_saddle1_Length * 0.5 + m_taper1_Length;
                gatheredElement0.Cursor.Location = Geometry.DPoint3d.FromXYZ(dX, 0.0, 0.0);
                Geometry.DPoint3d leftBottomPnt = Geometry.DPoint3d.Zero;
               
                gatheredElement0.AddSurface(ped0, ped1, leftBottomPnt, BMdGraphicsType.Simple, 
                                            BMdComponentType.TJoint, m_branch1_Length);
                
                // Here the cutting-tool set is saved at the cursor's current location, the saddle
                // centre, not at a port-based point as in Create3DElements.
                gatheredElement0.SetCuttingToolSubsetKeepPoint(csTopLeft, 0);
                gatheredElement0.SaveCuttingToolSet(gatheredElement0.Cursor.Location, 0);

                width = m_main_Diameter;
                rotAng = 0.0;
                CalculateBranchCuttingSize(ref width, ref rotAng, m_branch2_Length, m_branch2_Diameter, m_branch2_Rise, _insulationThickness);

                ped0.Width = width;
                ped0.Depth = m_saddle2_Length + _insulationThickness * 2.0 * m_branch2_Reducing;
                ped0.Shape = BMdEndShape.Oblong;
                ped1.Width = width;
                ped1.Depth = m_saddle2_Length + _insulationThickness * 2.0 * m_branch2_Reducing;
                ped1.Shape = BMdEndShape.Oblong;

                csTopLeft = Geometry.DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y + _insulationThickness, 
                                                      m_main_Diameter / 2.0 + _insulationThickness);
                gatheredElement0.SaveBodySet(csTopLeft, 0);

                gatheredElement0.Cursor.Initialize();
                gatheredElement0.Cursor.Rotate(BMdCursorDirection.U, -90.0 * Math.PI / 180.0);
                gatheredElement0.Cursor.Rotate(BMdCursorDirection.R, -rotAng);

                dX = m_saddle2_Length * 0.5 + m_taper2_Length;
                gatheredElement0.Cursor.Location = Geometry.DPoint3d.FromXYZ(dX, 0.0, 0.0);
                leftBottomPnt = Geometry.DPoint3d.Zero;
                gatheredElement0.AddSurface(ped0, ped1, leftBottomPnt, BMdGraphicsType.Simple, 
                                            BMdComponentType.TJoint, m_branch2_Length);

                gatheredElement0.SetCuttingToolSubsetKeepPoint(csTopLeft, 0);
                gatheredElement0.SaveCuttingToolSet(gatheredElement0.Cursor.Location, 0);

                eLst.Add(gatheredElement0.Create());
            }

            // Both branches are rebuilt with the insulation thickness, so their shells sit outside
            // the bare branch surfaces.
            eLst.AddRange(CreateBranch1(_insulationThickness));
            eLst.AddRange(CreateBranch2(_insulationThickness));
            
            if (eLst != null)
                SetTypeAndSymbology(ref eLst, BMdGraphicsType.SingleSymbology);

            return eLst;
        }

        /// <summary>
        /// Draws three centre lines: main to run port, then from the duct-axis saddle centre to
        /// each branch port. It reads port locations, so Setup must have run.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> eLst = new List<ElementHolder>();
            eLst.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            // taper1 + saddle1 / 2 equals LENGTH / 2, the same saddle-centre point used for
            // placement.
            Geometry.DPoint3d pnt = Geometry.DPoint3d.FromXYZ(m_taper1_Length + m_saddle1_Length * 0.5, 0.0, 0.0);
            eLst.Add(_app.CreateLineElement(pnt, branchPortBottom.Location));

            pnt = Geometry.DPoint3d.FromXYZ(m_taper2_Length + m_saddle2_Length * 0.5, 0.0, 0.0);
            eLst.Add(_app.CreateLineElement(pnt, branchPortTop.Location));

            if (eLst != null)
                SetTypeAndSymbology(ref eLst, BMdGraphicsType.CenterLine);

            return eLst;
        }

        /// <summary>
        /// Reads every size from _bmECObject, forces it into a valid range and writes back each
        /// value it changes, so the stored properties match what is drawn. Derived values are
        /// always written back: the rise offsets and both taper lengths. The order matters, because
        /// later clamps use values fixed earlier.
        /// </summary>
        public void setFittingDefaults()
        {
            // The threshold 1.0 is the smallest main and branch diameter allowed.
            double dTemp = 1.0;

            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_branch1_Diameter = _bmECObject.GetDoubleValue("BRANCH1_DIAMETER");
            m_branch2_Diameter = _bmECObject.GetDoubleValue("BRANCH2_DIAMETER");
            m_pipe_Length = _bmECObject.GetDoubleValue("LENGTH");
            m_saddle1_Length = _bmECObject.GetDoubleValue("SADDLE1_LENGTH");
            m_saddle2_Length = _bmECObject.GetDoubleValue("SADDLE2_LENGTH");
            m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
            m_branch1_Run = _bmECObject.GetDoubleValue("RUN1_OFFSET");
            m_branch2_Run = _bmECObject.GetDoubleValue("RUN2_OFFSET");
            m_branch1_Rise = _bmECObject.GetDoubleValue("RISE1_OFFSET");
            m_branch2_Rise = _bmECObject.GetDoubleValue("RISE2_OFFSET");

            m_fullSaddle = false;
            m_branch1_Reducing = 0.0;
            m_branch2_Reducing = 0.0;

            if (m_main_Diameter < dTemp)
            {
                m_main_Diameter = dTemp;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // The run end always takes the main diameter; a different stored value is overwritten.
            if (m_run_Diameter != m_main_Diameter)
            {
                m_run_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // Each branch diameter is held within [1.0, main]. For example, with main 12, a branch
            // value of 14 becomes 12 and a value of 0.5 becomes 1.0.
            if ((m_branch1_Diameter < dTemp) || (m_branch1_Diameter > m_main_Diameter))
            {
                if (m_branch1_Diameter < dTemp)
                    m_branch1_Diameter = dTemp;
                else
                    m_branch1_Diameter = m_main_Diameter;

                _bmECObject.SetDoubleValue("BRANCH1_DIAMETER", m_branch1_Diameter);
            }

            if ((m_branch2_Diameter < dTemp) || (m_branch2_Diameter > m_main_Diameter))
            {
                if (m_branch2_Diameter < dTemp)
                    m_branch2_Diameter = dTemp;
                else
                    m_branch2_Diameter = m_main_Diameter;

                _bmECObject.SetDoubleValue("BRANCH2_DIAMETER", m_branch2_Diameter);
            }

            // For example, main 10 and branch 6 give a rise of -2.
            double delta = m_branch1_Diameter - m_main_Diameter;
            m_branch1_Rise = delta * 0.5;
            _bmECObject.SetDoubleValue("RISE1_OFFSET", m_branch1_Rise);

            delta = m_branch2_Diameter - m_main_Diameter;
            m_branch2_Rise = delta * 0.5;
            _bmECObject.SetDoubleValue("RISE2_OFFSET", m_branch2_Rise);

            // Each saddle is first raised to its branch diameter, then capped at LENGTH. If LENGTH
            // is shorter than the branch, the cap wins and the saddle ends up shorter than the
            // branch.
            if (m_saddle1_Length < m_branch1_Diameter)
            {
                m_saddle1_Length = m_branch1_Diameter;
                _bmECObject.SetDoubleValue("SADDLE1_LENGTH", m_saddle1_Length);
            }

            if (m_saddle2_Length < m_branch2_Diameter)
            {
                m_saddle2_Length = m_branch2_Diameter;
                _bmECObject.SetDoubleValue("SADDLE2_LENGTH", m_saddle2_Length);
            }

            if (m_saddle1_Length > m_pipe_Length)
            {
                m_saddle1_Length = m_pipe_Length;
                _bmECObject.SetDoubleValue("SADDLE1_LENGTH", m_saddle1_Length);
            }

            if (m_saddle2_Length > m_pipe_Length)
            {
                m_saddle2_Length = m_pipe_Length;
                _bmECObject.SetDoubleValue("SADDLE2_LENGTH", m_saddle2_Length);
            }

            // The run offset is clamped to [branch - saddle, 0], so the branch stays inside its
            // saddle. For example, branch 6 and saddle 8 allow -2 to 0. If the saddle was capped
            // below the branch, the lower bound is positive and the second check leaves the offset
            // at 0.
            delta = m_branch1_Diameter - m_saddle1_Length;
            if (m_branch1_Run < delta)
            {
                m_branch1_Run = delta;
                _bmECObject.SetDoubleValue("RUN1_OFFSET", m_branch1_Run);
            }

            if (m_branch1_Run > 0.0)
            {
                m_branch1_Run = 0.0;
                _bmECObject.SetDoubleValue("RUN1_OFFSET", m_branch1_Run);
            }

            delta = m_branch2_Diameter - m_saddle2_Length;
            if (m_branch2_Run < delta)
            {
                m_branch2_Run = delta;
                _bmECObject.SetDoubleValue("RUN2_OFFSET", m_branch2_Run);
            }

            if (m_branch2_Run > 0.0)
            {
                m_branch2_Run = 0.0;
                _bmECObject.SetDoubleValue("RUN2_OFFSET", m_branch2_Run);
            }

            // A branch shorter than the main radius is reset to the main radius plus 0.10.
            if (m_branch1_Length < (m_main_Diameter * 0.5))
            {
                m_branch1_Length = m_main_Diameter * 0.5 + 0.10;
                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            }

            if (m_branch2_Length < (m_main_Diameter * 0.5))
            {
                m_branch2_Length = m_main_Diameter * 0.5 + 0.10;
                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
            }

            // Each taper is the plain duct left at either end of a centred saddle. For example,
            // LENGTH 20 and saddle 8 give a taper of 6.
            m_taper1_Length = (m_pipe_Length - m_saddle1_Length) * 0.5;
            _bmECObject.SetDoubleValue("TAPER1_LENGTH", m_taper1_Length);

            m_taper2_Length = (m_pipe_Length - m_saddle2_Length) * 0.5;
            _bmECObject.SetDoubleValue("TAPER2_LENGTH", m_taper2_Length);

            // The full-saddle path needs both branches equal to the main diameter, equal tapers
            // and a taper above 0.01. Equal-diameter branches over a saddle covering the whole
            // duct therefore still use the cut-body path.
            if ((Math.Abs(m_main_Diameter - m_branch1_Diameter) < 0.01) &&
                (Math.Abs(m_main_Diameter - m_branch2_Diameter) < 0.01) &&
                (Math.Abs(m_taper1_Length - m_taper2_Length) < 0.01) &&
                (m_taper1_Length > 0.01))
            {
                m_fullSaddle = true;
            }
        }
    }
}
