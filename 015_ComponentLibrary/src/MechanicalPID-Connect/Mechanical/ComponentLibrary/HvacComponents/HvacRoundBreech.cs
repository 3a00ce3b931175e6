/*
 * Builds the parametric model of a round breech: one main port at the origin joined to two branch
 * ports that leave a shared centre point on the X axis, one angled up into +Z and one down into
 * −Z. setFittingDefaults reads the dimensions from the EC object, clamps them and writes the
 * clamped values back. Setup then places the ports and placement points from those fields.
 * CalculateBreechPoints turns the same fields into a 19-point array of rim, crotch and branch-end
 * points. Create_Round_Breech lofts arcs through those points into one gathered solid.
 * Create3DElements runs these steps in that order, then adds insulation, end preps and centre
 * lines.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Works in the XZ plane: the main port sits at the origin facing −X, and both branch axes meet
    /// at (m_center_Offset, 0, 0).
    /// </summary>
    public class HvacRoundBreech : HvacComponent
    {
        /// <summary>
        /// Bound to _ports entries 0, 1 and 2 by Setup; all geometry and centre-line code reads
        /// their Location after Setup has run.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort1;
        protected RoundGasPort runPort2;

        private bool m_initialized = false;
        /// <summary>
        /// Chooses the crotch profile. Type 1 adds flat side panels when the centre offset is
        /// positive, and raises the crotch height to at least half the main diameter. Type 2 draws
        /// the crotch as an elliptical arc about the origin.
        /// </summary>
        private int m_breech_Type = 1;
        /// <summary>
        /// Branch angles are held in degrees and clamped to 30–80 by setFittingDefaults; each use
        /// converts them with π/180.
        /// </summary>
        private double m_angle1;
        private double m_angle2;
        /// <summary>
        /// X position of the crotch point (breech point 6) measured from the main port; bounded
        /// from below and above in setFittingDefaults.
        /// </summary>
        private double m_height;
        private double m_main_Diameter;
        private double m_run1_Diameter;
        private double m_run2_Diameter;
        private double m_branch1_Length;
        private double m_branch2_Length;
        /// <summary>
        /// X coordinate of the junction centre where both branch axes start; also the non-port
        /// placement point and the hub of the centre lines.
        /// </summary>
        private double m_center_Offset;

        public HvacRoundBreech()
        {
            _discipline = (ushort)BMdDiscipline.BM_DISCIPLINE_Mechanical;

            // The ports are added in the order main, run 1, run 2, so that Setup can read them
            // back by index 0, 1 and 2.
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort1 = new RoundGasPort();
            runPort1.ID = 2;
            runPort1.Name = "RUN_PORT";
            runPort2 = new RoundGasPort();
            runPort2.ID = 3;
            runPort2.Name = "BRANCH_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort1);
            _ports.Add(runPort2);
        }

        /// <summary>
        /// Refreshes the parameters and re-places all three ports and the four placement points; it
        /// must run before CalculateBreechPoints or CreateCenterLine, because both read the fields
        /// and port locations it sets.
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            base.Setup();
            // Re-reads the port fields from _ports after base.Setup. The two run ports are
            // re-bound only when exactly three ports exist; otherwise they keep their previous
            // instances. A non-RoundGasPort entry yields null, which the checks below skip.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count == 3)
            {
                runPort1 = _ports[1] as RoundGasPort;
                runPort2 = _ports[2] as RoundGasPort;
            }

            // Loads and clamps the dimensions first, so the port positions below use the corrected
            // values.
            this.setFittingDefaults();

            if (mainPort != null)
            {
                // The main port is fixed at the origin with orientation +Z and direction −X,
                // whatever the parameters.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }
            Double angleRad1 = m_angle1 * Math.PI / 180.0;
            Double cosBranch1 = Math.Cos(angleRad1);
            Double sinBranch1 = Math.Sin(angleRad1);
            // The branch-1 end lies m_branch1_Length along the upper branch axis from the centre.
            // For example, angle 45°, length 10 and offset 2 give the point (9.071, 0, 7.071).
            Double xOff1 = m_center_Offset + m_branch1_Length * cosBranch1;
            Double zOff1 = m_branch1_Length * sinBranch1;
            BMCursor cursor1 = new BMCursor();
            // The port frame comes from a cursor rotated about Z by −angle. Column 0 of the result
            // becomes the direction and column 2 the orientation, both normalised.
            cursor1.Rotate(BMdCursorDirection.Z, -angleRad1);
            DVector3d dir1, orient1;
            dir1 = cursor1.Orientation.GetColumn(0);
            orient1 = cursor1.Orientation.GetColumn(2);
            orient1.NormalizeInPlace();
            dir1.NormalizeInPlace();

            if (runPort1 != null)
            {
                runPort1.Location = DPoint3d.FromXYZ(xOff1, 0, zOff1);
                runPort1.Orientation = orient1;
                runPort1.Direction = dir1;
                runPort1.Diameter = m_run1_Diameter;
            }

            Double angleRad2 = m_angle2 * Math.PI / 180.0;
            Double cosBranch2 = Math.Cos(angleRad2);
            Double sinBranch2 = Math.Sin(angleRad2);
            Double xOff2 = m_center_Offset + m_branch2_Length * cosBranch2;
            // Negating Z puts branch 2 below the X axis. Its cursor is rotated by +angle, the
            // opposite sign from branch 1.
            Double zOff2 = -m_branch2_Length * sinBranch2;
            BMCursor cursor2 = new BMCursor();
            cursor2.Rotate(BMdCursorDirection.Z, angleRad2);
            DVector3d dir2, orient2;
            dir2 = cursor2.Orientation.GetColumn(0);
            orient2 = cursor2.Orientation.GetColumn(2);
            orient2.NormalizeInPlace();
            dir2.NormalizeInPlace();


            if (runPort2 != null)
            {
                runPort2.Location = DPoint3d.FromXYZ(xOff2, 0, zOff2);
                runPort2.Orientation = orient2;
                runPort2.Direction = dir2;
                runPort2.Diameter = m_run2_Diameter;
            }

            // Rebuilt on every Setup: one port placement point per non-null port, in main, run 1,
            // run 2 order, followed by the junction centre.
            _placementPoints.Clear();
            if (mainPort != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(mainPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }

            if (runPort1 != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(runPort1);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }

            if (runPort2 != null)
            {
                PlacementPoint placementPoint = new PlacementPoint(runPort2);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }

            // The junction centre is added as a non-port placement point, whether or not any ports
            // were found.
            PlacementPoint placementPointCenter = new PlacementPoint(DPoint3d.FromXYZ(m_center_Offset, 0, 0));
            placementPointCenter.IsPort = false;
            _placementPoints.Add(placementPointCenter);

        }

        /// <summary>
        /// Fills breechPnts, which needs at least 19 entries, with the key points of the breech
        /// surface. Each rim point sits half a diameter plus sInsulationThickness from its axis, so
        /// passing the insulation thickness yields the enlarged insulation shell.
        /// </summary>
        public void CalculateBreechPoints(ref DPoint3d[] breechPnts, double sInsulationThickness)
        {
            double xdim = 0, ydim = 0, zdim = 0;
            double height = m_height;

            // For type 1 the crotch is kept at least half a main diameter from the main port. For
            // example, a main diameter of 12 with a height of 4 is raised to 6. This copy is
            // local, so the m_height field keeps its own value.
            if (height < (m_main_Diameter * 0.5) && m_breech_Type == 1)
                height = (m_main_Diameter * 0.5);

            Double angleRad1 = m_angle1 * Math.PI / 180.0;
            Double angleRad2 = m_angle2 * Math.PI / 180.0;
            Double radialInsulationThickness = 0.0;
            Double surfaceToRadial;

            xdim = m_center_Offset;
            ydim = 0;
            zdim = 0;
            breechPnts[0] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = m_center_Offset + m_branch1_Length * Math.Cos(angleRad1);
            zdim = m_branch1_Length * Math.Sin(angleRad1);
            breechPnts[1] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = m_center_Offset + m_branch2_Length * Math.Cos(angleRad2);
            zdim = m_branch2_Length * Math.Sin(angleRad2);
            // Point 13 is the branch-2 end centre. The same formula as point 1 is used with Z
            // negated, so it mirrors to −Z.
            breechPnts[13] = DPoint3d.FromXYZ(xdim, ydim, -zdim);

            xdim = 0;
            ydim = -0.5 * m_main_Diameter - sInsulationThickness;
            zdim = 0;
            // Points 2 and 4 are the main rim at −Y and +Y. Points 3 and 18, set next, are the rim
            // at +Z and −Z, all in the main port's plane x = 0.
            breechPnts[2] = DPoint3d.FromXYZ(xdim, ydim, zdim);
            breechPnts[4] = DPoint3d.FromXYZ(xdim, -ydim, zdim);

            ydim = 0;
            zdim = 0.5 * m_main_Diameter + sInsulationThickness;

            breechPnts[3] = DPoint3d.FromXYZ(xdim, ydim, zdim);
            breechPnts[18] = DPoint3d.FromXYZ(xdim, ydim, -zdim);

            if (sInsulationThickness > 0.0)
            {
                // Insulation measured along the crotch is stretched by 1/sin of the larger branch
                // angle. For example, thickness 1 with angles 60° and 45° gives 1/sin 60° ≈ 1.155.
                if (angleRad1 > angleRad2)
                    surfaceToRadial = sInsulationThickness / Math.Sin(angleRad1);
                else
                    surfaceToRadial = sInsulationThickness / Math.Sin(angleRad2);
                radialInsulationThickness = surfaceToRadial;
            }

            // Type 1 with a positive offset pushes the side points 5 and 7 forward to x = height −
            // D/2 at the main rim's ±Y. Otherwise they coincide with the main rim points 4 and 2.
            if (m_center_Offset > 0 && m_breech_Type == 1)
            {
                xdim = height - (m_main_Diameter * 0.5);
                ydim = breechPnts[4].Y;
                zdim = 0;
                breechPnts[5] = DPoint3d.FromXYZ(xdim, ydim, zdim);
                ydim = breechPnts[2].Y;
                breechPnts[7] = DPoint3d.FromXYZ(xdim, ydim, zdim);
            }
            else
            {
                breechPnts[5] = breechPnts[4];
                breechPnts[7] = breechPnts[2];
            }

            // Point 6 is the crotch apex on the X axis, moved outward by the stretched insulation
            // thickness.
            xdim = height + radialInsulationThickness;
            ydim = 0;
            zdim = 0;
            breechPnts[6] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = breechPnts[1].X;
            ydim = breechPnts[1].Y - 0.5 * m_run1_Diameter - sInsulationThickness;
            zdim = breechPnts[1].Z;
            // Points 8 and 10 are the branch-1 end rim at −Y and +Y. The centre point 1 always has
            // Y = 0, so these are ∓(r1 + t).
            breechPnts[8] = DPoint3d.FromXYZ(xdim, ydim, zdim);
            breechPnts[10] = DPoint3d.FromXYZ(xdim, -ydim, zdim);

            // Points 9 and 11 lie on the branch-1 end rim inside the XZ plane, offset along (−sin
            // a1, 0, cos a1) and its negative. Point 9 is on the outer side and point 11 on the
            // crotch side.
            xdim = breechPnts[1].X - (0.5 * m_run1_Diameter + sInsulationThickness) * Math.Sin(angleRad1);
            ydim = breechPnts[1].Y;
            zdim = breechPnts[1].Z + (0.5 * m_run1_Diameter + sInsulationThickness) * Math.Cos(angleRad1);
            breechPnts[9] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = breechPnts[1].X + (0.5 * m_run1_Diameter + sInsulationThickness) * Math.Sin(angleRad1);
            zdim = breechPnts[1].Z - (0.5 * m_run1_Diameter + sInsulationThickness) * Math.Cos(angleRad1);
            breechPnts[11] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            // Point 12 is the origin; the type-2 elliptical crotch arc is centred on it.
            breechPnts[12] = DPoint3d.Zero;

            // Points 14 and 15 are the branch-2 end rim in the XZ plane, offset along (sin a2, 0,
            // cos a2) and its negative. Point 14 is on the crotch side and point 15 on the outer
            // side.
            xdim = breechPnts[13].X + (0.5 * m_run2_Diameter + sInsulationThickness) * Math.Sin(angleRad2);
            ydim = breechPnts[13].Y;
            zdim = breechPnts[13].Z + (0.5 * m_run2_Diameter + sInsulationThickness) * Math.Cos(angleRad2);
            breechPnts[14] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = breechPnts[13].X - (0.5 * m_run2_Diameter + sInsulationThickness) * Math.Sin(angleRad2);
            zdim = breechPnts[13].Z - (0.5 * m_run2_Diameter + sInsulationThickness) * Math.Cos(angleRad2);
            breechPnts[15] = DPoint3d.FromXYZ(xdim, ydim, zdim);

            xdim = breechPnts[13].X;
            // Points 16 and 17 are the branch-2 end rim at +Y and −Y.
            ydim = breechPnts[13].Y + 0.5 * m_run2_Diameter + sInsulationThickness;
            zdim = breechPnts[13].Z;
            breechPnts[16] = DPoint3d.FromXYZ(xdim, ydim, zdim);
            breechPnts[17] = DPoint3d.FromXYZ(xdim, -ydim, zdim);
        }

        /// <summary>
        /// Builds the breech body when both branches lofted straight from the main arcs are wanted,
        /// with no elliptical transitions. It also passes the resulting surface area to
        /// CalculateOutsideSurfaceArea.
        /// </summary>
        public List<ElementHolder> Create_Shapes_If_Equal_Diameters(ref DPoint3d[] breechPnts)
        {
            List<ElementHolder> shapeElements = new List<ElementHolder>();
            BMGatheredElement stemToBranch = _app.CreateGatheredElement();
            stemToBranch.isHVAC = true;

            DPoint3d[] points = new DPoint3d[4];
            ElementHolder E11, E12;
            ElementHolder[] sideArc1 = new ElementHolder[2];
            ElementHolder[] sideArc2 = new ElementHolder[2];

            stemToBranch.Cursor.Initialize();

            // Flat quadrilateral side panels close the gap between the main rim, the
            // pushed-forward side points 5 and 7, and the two branch rims. Points 4, 10, 5 and 16
            // form the +Y panel, and points 2, 17, 7 and 8 form the −Y panel.
            if (m_center_Offset > 0 && m_breech_Type == 1)
            {
                points[0] = breechPnts[4];
                points[1] = breechPnts[10];
                points[2] = breechPnts[5];
                points[3] = breechPnts[16];
                E11 = _app.CreateShapeElement(points, -1);
                shapeElements.Add(E11);

                points[0] = breechPnts[2];
                points[1] = breechPnts[17];
                points[2] = breechPnts[7];
                points[3] = breechPnts[8];
                E12 = _app.CreateShapeElement(points, -1);
                shapeElements.Add(E12);
            }

            // The upper main half-rim (4, 3, 2) is lofted to the outer half of the branch-1 end.
            sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[4], breechPnts[3], breechPnts[2]);
            sideArc1[1] = _app.CreateArcElementByPoints(breechPnts[10], breechPnts[9], breechPnts[8]);
            stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);

            if (m_breech_Type == 2)
            {
                DMatrix3d ellipseOrientation = DMatrix3d.Identity;
                double halfMinor = breechPnts[6].X;
                double halfMajor = breechPnts[3].Z;
                // The type-2 crotch is an elliptical arc centred at the origin on the identity
                // frame. One semi-axis reaches point 6's X, and the other equals the rim radius
                // taken from point 3's Z.
                sideArc2[0] = _app.CreateArcElement(breechPnts[12], halfMinor, halfMajor, ellipseOrientation, -Constants.HalfPI, Constants.PI);
            }
            else
            {
                sideArc2[0] = _app.CreateArcElementByPoints(breechPnts[7], breechPnts[6], breechPnts[5]);
            }

            sideArc2[1] = _app.CreateArcElementByPoints(breechPnts[8], breechPnts[11], breechPnts[10]);
            stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);

            // The lower main half-rim is lofted to the outer half of branch 2. The same crotch
            // arc, still in sideArc2[0], is then lofted to branch 2's crotch-side half.
            sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[2], breechPnts[18], breechPnts[4]);
            sideArc1[1] = _app.CreateArcElementByPoints(breechPnts[17], breechPnts[15], breechPnts[16]);
            stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);

            sideArc2[1] = _app.CreateArcElementByPoints(breechPnts[17], breechPnts[14], breechPnts[16]);
            stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);

            shapeElements.Add(stemToBranch.Create());

            this.CalculateOutsideSurfaceArea(stemToBranch.SurfaceArea);

            return shapeElements;
        }

        /// <summary>
        /// Builds the breech solid that Create3DElements and CreateInsulation use. A branch whose
        /// diameter differs from the main diameter gets an elliptical intermediate section just
        /// past the main-to-crotch plane. That section is lofted from the main arcs to the
        /// branch-end arcs, instead of lofting the main arcs straight to the branch end.
        /// </summary>
        public List<ElementHolder> Create_Round_Breech(ref DPoint3d[] breechPnts)
        {
            List<ElementHolder> ElementList = new List<ElementHolder>();
            BMGatheredElement stemToBranch = _app.CreateGatheredElement();
            stemToBranch.isHVAC = true;

            ElementHolder[] sideArc1 = new ElementHolder[3];
            ElementHolder[] sideArc2 = new ElementHolder[3];

            DPoint3d[] flangeEllipse1 = new DPoint3d[5];
            DPoint3d[] flangeEllipse2 = new DPoint3d[5];

            Boolean bFlange1 = false;
            Boolean bFlange2 = false;

            stemToBranch.Cursor.Initialize();

            // Diameters within 0.001 of each other count as equal, so that branch is lofted
            // directly without a transition ellipse.
            if (Math.Abs(m_main_Diameter - m_run1_Diameter) > 0.001)
            {
                bFlange1 = true;
                double angleRad1 = m_angle1 * Math.PI / 180.0;
                double xOrient = (double)Math.Sin(angleRad1);
                double zOrient = (double)Math.Cos(angleRad1);
                double yOffset = breechPnts[4].Y;
                // (cos a1, 0, sin a1) is the branch-1 axis direction. It is used to step the
                // section 0.001 off the main rim and crotch points, so the ellipse does not
                // coincide with the surfaces that start there.
                DVector3d niVector1 = DVector3d.FromXYZ(zOrient, 0, xOrient);
                niVector1.NormalizeInPlace();
                flangeEllipse1[2] = DPoint3d.FromSumOf(ref breechPnts[3], ref niVector1, 0.001);
                flangeEllipse1[4] = DPoint3d.FromSumOf(ref breechPnts[6], ref niVector1, 0.001);
                // Entry 0 is the midpoint between the stepped rim-top point 2 and crotch point 4,
                // and becomes the ellipse centre. Entries 1 and 3 are that centre moved to −Y and
                // +Y by the main rim radius.
                flangeEllipse1[0].X = 0.5 * (flangeEllipse1[2].X + flangeEllipse1[4].X);
                flangeEllipse1[0].Y = 0.5 * (flangeEllipse1[2].Y + flangeEllipse1[4].Y);
                flangeEllipse1[0].Z = 0.5 * (flangeEllipse1[2].Z + flangeEllipse1[4].Z);
                flangeEllipse1[1] = flangeEllipse1[0];
                flangeEllipse1[1].Y -= yOffset;
                flangeEllipse1[3] = flangeEllipse1[0];
                flangeEllipse1[3].Y += yOffset;
            }
            else
            {
                // Without a transition, entries 1 and 3 fall back to the branch-1 end rim points
                // at −Y and +Y. The side panels below can then use the same slots in both cases.
                flangeEllipse1[1] = breechPnts[8];
                flangeEllipse1[3] = breechPnts[10];
            }

            if (Math.Abs(m_main_Diameter - m_run2_Diameter) > 0.001)
            {
                bFlange2 = true;
                double angleRad2 = m_angle2 * Math.PI / 180.0;
                double xOrient = (double)Math.Sin(angleRad2);
                double zOrient = (double)Math.Cos(angleRad2);
                double yOffset = breechPnts[4].Y;
                // The branch-2 axis direction points down into −Z; the section is based on the
                // lower rim point 18 instead of 3.
                DVector3d niVector2 = DVector3d.FromXYZ(zOrient, 0, -xOrient);
                niVector2.NormalizeInPlace();
                flangeEllipse2[2] = DPoint3d.FromSumOf(ref breechPnts[18], ref niVector2, 0.001);
                flangeEllipse2[4] = DPoint3d.FromSumOf(ref breechPnts[6], ref niVector2, 0.001);
                flangeEllipse2[0].X = 0.5 * (flangeEllipse2[2].X + flangeEllipse2[4].X);
                flangeEllipse2[0].Y = 0.5 * (flangeEllipse2[2].Y + flangeEllipse2[4].Y);
                flangeEllipse2[0].Z = 0.5 * (flangeEllipse2[2].Z + flangeEllipse2[4].Z);
                flangeEllipse2[1] = flangeEllipse2[0];
                flangeEllipse2[1].Y -= yOffset;
                flangeEllipse2[3] = flangeEllipse2[0];
                flangeEllipse2[3].Y += yOffset;
            }
            else
            {
                flangeEllipse2[1] = breechPnts[17];
                flangeEllipse2[3] = breechPnts[16];
            }

            // Side panels as in Create_Shapes_If_Equal_Diameters. Their branch corners come from
            // the flange slots, which hold either the transition ellipse's ±Y points or the
            // branch-end rim points.
            if (m_center_Offset > 0 && m_breech_Type == 1)
            {
                ElementHolder E4;
                DPoint3d[] points = new DPoint3d[4];
                points[0] = breechPnts[4];
                points[1] = flangeEllipse2[3];
                points[2] = breechPnts[5];
                points[3] = flangeEllipse1[3];
                E4 = _app.CreateShapeElement(points, -1);
                ElementList.Add(E4);

                points[0] = breechPnts[2];
                points[1] = flangeEllipse2[1];
                points[2] = breechPnts[7];
                points[3] = flangeEllipse1[1];
                E4 = _app.CreateShapeElement(points, -1);
                ElementList.Add(E4);
            }

            // main header

            if (bFlange1)
            {
                DMatrix3d ellipseOrientation = DMatrix3d.Identity;
                // The ellipse frame has its origin at the section centre, its x axis toward the
                // stepped crotch point and its y axis toward the +Y point.
                ellipseOrientation.InitOrthogonalFrameFromOriginXY(ref flangeEllipse1[0], ref flangeEllipse1[4], ref flangeEllipse1[3]);
                // The semi-axis along the branch is half the distance from the stepped rim top to
                // the stepped crotch. The other semi-axis is the main rim radius, so the section
                // matches the main duct's width.
                double halfMinor1 = flangeEllipse1[2].Distance(ref flangeEllipse1[4]) * 0.5;
                double halfMajor = Math.Abs(breechPnts[3].Z);
                // The two calls start at +π/2 and −π/2 respectively, giving the outer half and the
                // crotch half of the transition ellipse.
                sideArc1[1] = _app.CreateArcElement(flangeEllipse1[0], halfMinor1, halfMajor, ellipseOrientation, Constants.HalfPI, Constants.PI);
                sideArc2[1] = _app.CreateArcElement(flangeEllipse1[0], halfMinor1, halfMajor, ellipseOrientation, -Constants.HalfPI, Constants.PI);
                sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[4], breechPnts[3], breechPnts[2]);
                if (m_breech_Type == 2)
                {
                    DMatrix3d ellipseOrientation2 = DMatrix3d.Identity;
                    double halfMinor2 = breechPnts[6].X;
                    double halfMajor2 = breechPnts[3].Z;
                    sideArc2[0] = _app.CreateArcElement(breechPnts[12], halfMinor2, halfMajor2, ellipseOrientation2, -Constants.HalfPI, Constants.PI);

                }
                else
                {
                    sideArc2[0] = _app.CreateArcElementByPoints(breechPnts[7], breechPnts[6], breechPnts[5]);
                }
                sideArc1[2] = _app.CreateArcElementByPoints(breechPnts[10], breechPnts[9], breechPnts[8]);
                sideArc2[2] = _app.CreateArcElementByPoints(breechPnts[8], breechPnts[11], breechPnts[10]);
                // Each ellipse half is lofted forward to the matching branch-end arc, and back to
                // the matching main half-rim or crotch arc. Together these four surfaces form one
                // branch.
                stemToBranch.AddLoftingSurface(sideArc1[1], sideArc1[2], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc2[1], sideArc2[2], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);
            }
            else
            {
                // The equal-diameter branch is lofted straight from the main arcs to the
                // branch-end arcs, as in Create_Shapes_If_Equal_Diameters.
                sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[4], breechPnts[3], breechPnts[2]);
                sideArc1[1] = _app.CreateArcElementByPoints(breechPnts[10], breechPnts[9], breechPnts[8]);
                stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);
                if (m_breech_Type == 2)
                {
                    DMatrix3d ellipseOrientation2 = DMatrix3d.Identity;
                    double halfMinor2 = breechPnts[6].X;
                    double halfMajor2 = breechPnts[3].Z;
                    sideArc2[0] = _app.CreateArcElement(breechPnts[12], halfMinor2, halfMajor2, ellipseOrientation2, -Constants.HalfPI, Constants.PI);

                }
                else
                {
                    sideArc2[0] = _app.CreateArcElementByPoints(breechPnts[7], breechPnts[6], breechPnts[5]);
                }
                sideArc2[1] = _app.CreateArcElementByPoints(breechPnts[8], breechPnts[11], breechPnts[10]);
                stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);
            }
            // Run Header
            if (bFlange2)
            {
                DMatrix3d ellipseOrientation = DMatrix3d.Identity;
                ellipseOrientation.InitOrthogonalFrameFromOriginXY(ref flangeEllipse2[0], ref flangeEllipse2[4], ref flangeEllipse2[3]);
                double halfMinor1 = flangeEllipse2[2].Distance(ref flangeEllipse2[4]) * 0.5;
                // Uses the absolute value because point 18 lies at negative Z.
                double halfMajor = Math.Abs(breechPnts[18].Z);
                sideArc1[1] = _app.CreateArcElement(flangeEllipse2[0], halfMinor1, halfMajor, ellipseOrientation, Constants.HalfPI, Constants.PI);
                sideArc2[1] = _app.CreateArcElement(flangeEllipse2[0], halfMinor1, halfMajor, ellipseOrientation, -Constants.HalfPI, Constants.PI);
                sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[4], breechPnts[18], breechPnts[2]);
                if (m_breech_Type == 2)
                {
                    DMatrix3d ellipseOrientation2 = DMatrix3d.Identity;
                    double halfMinor2 = breechPnts[6].X;
                    double halfMajor2 = breechPnts[3].Z;
                    sideArc2[0] = _app.CreateArcElement(breechPnts[12], halfMinor2, halfMajor2, ellipseOrientation2, -Constants.HalfPI, Constants.PI);

                }
                else
                {
                    sideArc2[0] = _app.CreateArcElementByPoints(breechPnts[7], breechPnts[6], breechPnts[5]);
                }
                sideArc1[2] = _app.CreateArcElementByPoints(breechPnts[16], breechPnts[15], breechPnts[17]);
                sideArc2[2] = _app.CreateArcElementByPoints(breechPnts[17], breechPnts[14], breechPnts[16]);
                stemToBranch.AddLoftingSurface(sideArc1[1], sideArc1[2], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc2[1], sideArc2[2], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);
                stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);
            }
            else
            {
                sideArc1[0] = _app.CreateArcElementByPoints(breechPnts[2], breechPnts[18], breechPnts[4]);
                sideArc1[1] = _app.CreateArcElementByPoints(breechPnts[17], breechPnts[15], breechPnts[16]);
                stemToBranch.AddLoftingSurface(sideArc1[0], sideArc1[1], BMdGraphicsType.NonPrimary);
                if (m_breech_Type == 2)
                {
                    DMatrix3d ellipseOrientation2 = DMatrix3d.Identity;
                    double halfMinor2 = breechPnts[6].X;
                    double halfMajor2 = breechPnts[3].Z;
                    sideArc2[0] = _app.CreateArcElement(breechPnts[12], halfMinor2, halfMajor2, ellipseOrientation2, -Constants.HalfPI, Constants.PI);

                }
                else
                {
                    sideArc2[0] = _app.CreateArcElementByPoints(breechPnts[7], breechPnts[6], breechPnts[5]);
                }
                sideArc2[1] = _app.CreateArcElementByPoints(breechPnts[17], breechPnts[14], breechPnts[16]);
                stemToBranch.AddLoftingSurface(sideArc2[0], sideArc2[1], BMdGraphicsType.NonPrimary);
            }

            // All lofted surfaces collected in the gathered element become one element, and its
            // area is reported to CalculateOutsideSurfaceArea.
            ElementList.Add(stemToBranch.Create());

            this.CalculateOutsideSurfaceArea(stemToBranch.SurfaceArea);

            return ElementList;
        }

        /// <summary>
        /// Produces the full set of graphics. The order matters: Setup clamps the parameters and
        /// places the ports, and every later step reads those values.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea is reset before any surfaces are reported, so the value reflects only
            // this build.
            surfaceArea = 0;
            List<ElementHolder> ElementList = new List<ElementHolder>();
            this.Setup();
            BMGatheredElement stemToBranch = _app.CreateGatheredElement();
            stemToBranch.isHVAC = true;

            DPoint3d[] breechPnts = new DPoint3d[19];
            // A thickness of 0 gives the bare duct surface.
            this.CalculateBreechPoints(ref breechPnts, 0.0);
            stemToBranch.Cursor.Initialize();

            ElementList.AddRange(Create_Round_Breech(ref breechPnts));

            ElementList.Add(stemToBranch.Create());

            this.CalculateOutsideSurfaceArea(stemToBranch.SurfaceArea);

            // The duct body is tagged NonPrimary. Insulation, end preps and centre lines are
            // appended after this call, so they keep their own types.
            this.SetTypeAndSymbology(ref ElementList, BMdGraphicsType.NonPrimary);

            // Insulation is built only for a non-zero _insulationThickness.
            if (this._insulationThickness != 0)
            {
                List<ElementHolder> insulationElements = this.CreateInsulation();
                if (insulationElements != null) ElementList.AddRange(insulationElements);
            }

            ElementList.AddRange(this.CreateHvacEndPreps());

            ElementList.AddRange(this.CreateCenterLine());

            return ElementList;
        }

        /// <summary>
        /// Rebuilds the breech points with every radius enlarged by _insulationThickness and lofts
        /// the same shape, tagged Primary. It does not call Setup, so the fields must already be
        /// loaded, as Create3DElements ensures.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> ElementList = new List<ElementHolder>();
            BMGatheredElement stemToBranch = _app.CreateGatheredElement();
            DPoint3d[] breechPnts = new DPoint3d[19];
            this.CalculateBreechPoints(ref breechPnts, _insulationThickness);
            stemToBranch.Cursor.Initialize();

            ElementList.AddRange(Create_Round_Breech(ref breechPnts));

            ElementList.Add(stemToBranch.Create());

            if (ElementList != null)
            {
                this.SetTypeAndSymbology(ref ElementList, BMdGraphicsType.Primary);
            }
            return ElementList;
        }

        /// <summary>
        /// Draws three lines from the junction centre to the main port and to each run port. It
        /// needs all three port fields non-null and already placed by Setup.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> ElementList = new List<ElementHolder>();

            DPoint3d topPnt = DPoint3d.FromXYZ(m_center_Offset, 0, 0);
            ElementList.Add(_app.CreateLineElement(mainPort.Location, topPnt));
            ElementList.Add(_app.CreateLineElement(topPnt, runPort1.Location));
            ElementList.Add(_app.CreateLineElement(topPnt, runPort2.Location));

            if (ElementList != null)
            {
                this.SetTypeAndSymbology(ref ElementList, BMdGraphicsType.SupportingComponent);
            }
            return ElementList;
        }

        /// <summary>
        /// Reads the nine dimensions from the EC object and forces them into a consistent range.
        /// Each clamped value except the second centre-offset correction is written back, so the
        /// stored properties match what is drawn. The clamps run in dependency order: diameters,
        /// then angles, then lengths and offsets, which use both.
        /// </summary>
        public void setFittingDefaults()
        {
            double minimumAngle = 30.0;
            double maximumAngle = 80.0;
            double minimumDiameter = 1.0;
            double minBranchLength;

            m_angle1 = _bmECObject.GetDoubleValue("ANGLE1");
            m_angle2 = _bmECObject.GetDoubleValue("ANGLE2");
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run1_Diameter = _bmECObject.GetDoubleValue("RUN1_DIAMETER");
            m_run2_Diameter = _bmECObject.GetDoubleValue("RUN2_DIAMETER");
            m_height = _bmECObject.GetDoubleValue("HEIGHT");
            m_branch1_Length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
            m_branch2_Length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
            m_center_Offset = _bmECObject.GetDoubleValue("CENTER_OFFSET");

            // The main diameter is at least 1.0. Each run diameter is then capped at the main
            // diameter, or raised to 1.0 if it is smaller than that.
            if (m_main_Diameter < minimumDiameter)
            {
                m_main_Diameter = minimumDiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            if (m_run1_Diameter > m_main_Diameter)
            {
                m_run1_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN1_DIAMETER", m_run1_Diameter);
            }
            else if (m_run1_Diameter < minimumDiameter)
            {
                m_run1_Diameter = minimumDiameter;
                _bmECObject.SetDoubleValue("RUN1_DIAMETER", m_run1_Diameter);
            }


            if (m_run2_Diameter > m_main_Diameter)
            {
                m_run2_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN2_DIAMETER", m_run2_Diameter);
            }
            else if (m_run2_Diameter < minimumDiameter)
            {
                m_run2_Diameter = minimumDiameter;
                _bmECObject.SetDoubleValue("RUN2_DIAMETER", m_run2_Diameter);
            }

            // Each branch angle is limited to 30–80°, which keeps the tan and sin divisors below
            // well away from zero.
            if (m_angle1 < minimumAngle)
            {
                m_angle1 = minimumAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
            }
            else if (m_angle1 > maximumAngle)
            {
                m_angle1 = maximumAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
            }

            if (m_angle2 < minimumAngle)
            {
                m_angle2 = minimumAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
            }
            else if (m_angle2 > maximumAngle)
            {
                m_angle2 = maximumAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
            }
            double angleRad1 = m_angle1 * Math.PI / 180.0;
            double angleRad2 = m_angle2 * Math.PI / 180.0;
            double minOffset;
            // The branch must be long enough for its end to clear the main rim plus insulation: (t
            // + D/2) / tan(a) + 0.001. For example, D = 12, t = 0 and a = 45° give 6.001, while a
            // = 30° gives 10.393.
            minBranchLength = 0.001 + (_insulationThickness + 0.5 * m_main_Diameter) / Math.Tan(angleRad1);
            if (m_branch1_Length < minBranchLength)
            {
                m_branch1_Length = minBranchLength;
                _bmECObject.SetDoubleValue("BRANCH1_LENGTH", m_branch1_Length);
            }

            minBranchLength = 0.001 + (_insulationThickness + 0.5 * m_main_Diameter) / Math.Tan(angleRad2);
            if (m_branch2_Length < minBranchLength)
            {
                m_branch2_Length = minBranchLength;
                _bmECObject.SetDoubleValue("BRANCH2_LENGTH", m_branch2_Length);
            }
            // The minimum centre offset is 0.5·(d_run − D·cos a) / sin a. For example, d_run = 8,
            // D = 12 and a = 60° give 1.155. With a = 45° the value is negative (−0.343), so any
            // non-negative offset passes.
            minOffset = 0.5 * (m_run1_Diameter - m_main_Diameter * Math.Cos(angleRad1)) / Math.Sin(angleRad1);
            if (m_center_Offset < minOffset)
            {
                m_center_Offset = minOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", m_center_Offset);
            }

            // This check runs against the already raised offset, so the larger of the two branch
            // minima wins.
            minOffset = 0.5 * (m_run2_Diameter - m_main_Diameter * Math.Cos(angleRad2)) / Math.Sin(angleRad2);
            if (m_center_Offset < minOffset)
            {
                m_center_Offset = minOffset;
            }

            // minBranchLength still holds the branch-2 value here, so the crotch height is kept at
            // least as large as branch 2's minimum length.
            if (m_height < minBranchLength)
            {
                m_height = minBranchLength;
                _bmECObject.SetDoubleValue("HEIGHT", m_height);
            }
            if (m_height < minBranchLength)
            {
                m_height = minBranchLength;
                _bmECObject.SetDoubleValue("HEIGHT", m_height);
            }

            // (x1, y1) and (x2, y2) are the crotch-side rim points of the branch-1 and branch-2
            // ends (points 11 and 14), measured from the junction centre with Z negated.
            Double x1Pnt = m_branch1_Length * Math.Cos(angleRad1) + 0.5 * m_run1_Diameter * Math.Sin(angleRad1);
            Double y1Pnt = -m_branch1_Length * Math.Sin(angleRad1) + 0.5 * m_run1_Diameter * Math.Cos(angleRad1);
            Double x2Pnt = m_branch2_Length * Math.Cos(angleRad2) + 0.5 * m_run2_Diameter * Math.Sin(angleRad2);
            Double y2Pnt = m_branch2_Length * Math.Sin(angleRad2) - 0.5 * m_run2_Diameter * Math.Cos(angleRad2);
            // The expression is the X-axis intercept of the line joining those two rim points, so
            // the crotch apex cannot pass beyond the chord between the branch ends. For example,
            // both angles 45°, lengths 10 and diameters 8 give an intercept of 9.899, plus the
            // offset. When y2 equals y1 the division yields infinity or NaN, and the comparison
            // below leaves the height unchanged.
            Double heightLimit = m_center_Offset + Math.Abs((y2Pnt * x1Pnt - x2Pnt * y1Pnt) / (y2Pnt - y1Pnt));

            // This upper limit is applied last, so it overrides the lower height limit when the
            // two conflict.
            if (m_height > heightLimit)
            {
                m_height = heightLimit;
                _bmECObject.SetDoubleValue("HEIGHT", m_height);
            }
        }
    }
}
