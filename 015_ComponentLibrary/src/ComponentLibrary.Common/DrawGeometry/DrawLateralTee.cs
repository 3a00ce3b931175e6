/*
 * Builds the 3D bodies and centerlines for four round duct fittings that share the RoundTeeDraw
 * base: a lateral, a wye, a reducing wye and a cross. Each Create3DElements places its body along
 * +X starting at the inherited mainOffsetLength and tags the body elements Physical. It then
 * appends centerlines made through the inherited bmApp, each with weight 1, style 4 and the
 * CenterLine type. The junction sits at X = mainLength + mainOffsetLength, Y = 0, Z = 0, and
 * angled or vertical legs lie in the XZ plane. Each CreateInsulation widens the port diameters on
 * the instance and then calls Create3DElements, so the two methods share the port fields as state.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Lateral fitting: a straight main-plus-run body with one branch leaving the junction at angle
    /// degrees.
    /// </summary>
    public class RoundLateralDraw : RoundTeeDraw
    {
        /// <summary>
        /// Branch angle in degrees. It is converted to radians for the branch centerline and
        /// negated when passed to the body.
        /// </summary>
        public double angle;

        public RoundLateralDraw() : base()
        {
        }

        public RoundLateralDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double angle)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.angle = angle;
        }

        /// <summary>
        /// An exception thrown anywhere in the try block is caught, and the list collected up to
        /// that point is returned. A failure therefore yields partial or empty output instead of an
        /// error.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                // Junction point on the X axis where the branch leaves; e.g. mainOffsetLength 2
                // and mainLength 10 give (12, 0, 0).
                DPoint3d offsetPoint = DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0);
                DPoint3d center = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                // The body's last two arguments are 0 and -angle, while the branch centerline
                // below is drawn with +angle, so a change to either sign has to be made in both
                // places.
                CoplanarThreePortComponent tee = new CoplanarThreePortComponent(mainPort.Diameter, runPort.Diameter, branchPort.Diameter, mainLength, runLength, branchLength, center, DVector3d.FromXYZ(1.0, 0.0, 0.0), 0, -angle);
                List<ElementHolder> ehListTee = tee.Create3DElements();
                // A null body list is skipped, so the result can hold centerlines only.
                if (ehListTee != null)
                {
                    foreach (ElementHolder eh in ehListTee)
                    {
                        // Tagging the body Physical keeps it distinct from the CenterLine elements
                        // appended to the same list.
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(ehListTee);
                }
                // Add centerlines
                DPoint3d[] dp;
                dp = new DPoint3d[2];
                dp[0] = center;
                // The main centerline runs from the fitting start through the junction to the run
                // end; with offset 2, main 10 and run 8 it spans X 2 to 20.
                dp[1] = DPoint3d.FromXYZ(mainLength + runLength + mainOffsetLength, dp[0].Y, dp[0].Z);
                ElementHolder mainLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // Branch centerline of length branchLength in the XZ plane: for angle 45 and
                // branchLength 10 it ends about 7.07 past the junction in X and 7.07 up in Z.
                // DPoint3d.Zero.Z adds zero.
                dp[1] = DPoint3d.FromXYZ(dp[0].X + branchLength * Math.Cos(Angle.DegreesToRadians(angle)), dp[0].Y, DPoint3d.Zero.Z + branchLength * Math.Sin(Angle.DegreesToRadians(angle)));
                ElementHolder branchLine = bmApp.CreateLineElement(dp[0], dp[1]);
                // A line that came back null is left out; the others get weight 1, style 4 and the
                // CenterLine type.
                if (mainLine != null)
                {
                    mainLine.LineWeight = 1;
                    mainLine.LineStyle = 4;
                    mainLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(mainLine);
                }
                if (branchLine != null)
                {
                    branchLine.LineWeight = 1;
                    branchLine.LineStyle = 4;
                    branchLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(branchLine);
                }
            }
            catch (Exception e)
            {
            }

            return ehList;
        }
        /// <summary>
        /// Grows each port diameter by twice the thickness (e.g. 10 with thickness 1 becomes 12)
        /// and then redraws. The port fields keep the enlarged diameters after returning, so each
        /// further call adds the thickness again and a later Create3DElements draws the insulated
        /// size.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            mainPort.Diameter = mainPort.Diameter + (2 * insulationThickness);
            runPort.Diameter = runPort.Diameter + (2 * insulationThickness);
            branchPort.Diameter = branchPort.Diameter + (2 * insulationThickness);

            ehList.AddRange(this.Create3DElements());

            if (ehList != null)
            {
                // Every element, centerlines included, is relabelled Insulation, replacing the
                // Physical and CenterLine types set while drawing.
                foreach (ElementHolder eh in ehList)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }
            }

            return ehList;
        }
    }
    /// <summary>
    /// Wye fitting: the body receives angle and -angle as its last two arguments, and the
    /// centerlines form a straight leg to the junction followed by two diagonals, one up and one
    /// down.
    /// </summary>
    public class RoundWyeDraw : RoundTeeDraw
    {
        /// <summary>
        /// Angle in degrees that is handed to the body only; the centerlines below do not read it.
        /// </summary>
        public double angle;

        public RoundWyeDraw() : base()
        {
        }

        public RoundWyeDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double angle)            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.angle = angle;
        }

        /// <summary>
        /// Same error handling as the lateral: caught exceptions return whatever was collected.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                DPoint3d offsetPoint = DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0);
                DPoint3d center = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                CoplanarThreePortComponent tee = new CoplanarThreePortComponent(mainPort.Diameter, runPort.Diameter, branchPort.Diameter, mainLength, runLength, branchLength, center, DVector3d.FromXYZ(1.0, 0.0, 0.0), angle, -angle);
                List<ElementHolder> ehListTee = tee.Create3DElements();
                if (ehListTee != null)
                {
                    foreach (ElementHolder eh in ehListTee)
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(ehListTee);
                }
                // Add centerlines
                DPoint3d[] dp;
                dp = new DPoint3d[2];
                dp[0] = center;
                // This line stops at the junction (length mainLength), whereas the lateral's main
                // line continues through the run length.
                dp[1] = DPoint3d.FromXYZ(mainLength + mainOffsetLength, dp[0].Y, dp[0].Z);
                ElementHolder runLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // Lower diagonal: runLength is split by 1/√2 into +X and -Z, a fixed 45° slope
                // whatever angle holds; runLength 10 ends about 7.07 along X and 7.07 below the
                // axis.
                dp[1] = DPoint3d.FromXYZ(dp[0].X + (runLength / Math.Sqrt(2.0)), dp[0].Y, -1.0 * (DPoint3d.Zero.Z + (runLength / Math.Sqrt(2.0))));
                ElementHolder runAngularLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // Upper diagonal, the mirror of the run diagonal: branchLength 10 ends about 7.07
                // along X and 7.07 above the axis.
                dp[1] = DPoint3d.FromXYZ(dp[0].X + (branchLength) / Math.Sqrt(2.0), dp[0].Y, DPoint3d.Zero.Z + (branchLength / Math.Sqrt(2.0)));
                ElementHolder branchLine = bmApp.CreateLineElement(dp[0], dp[1]);
                if (runLine != null)
                {
                    runLine.LineWeight = 1;
                    runLine.LineStyle = 4;
                    runLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(runLine);
                }
                if (runAngularLine != null)
                {
                    runAngularLine.LineWeight = 1;
                    runAngularLine.LineStyle = 4;
                    runAngularLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(runAngularLine);
                }
                if (branchLine != null)
                {
                    branchLine.LineWeight = 1;
                    branchLine.LineStyle = 4;
                    branchLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(branchLine);
                }
            }
            catch (Exception e)
            {
            }
            return ehList;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            mainPort.Diameter = mainPort.Diameter + (2 * insulationThickness);
            runPort.Diameter = runPort.Diameter + (2 * insulationThickness);
            branchPort.Diameter = branchPort.Diameter + (2 * insulationThickness);

            ehList.AddRange(this.Create3DElements());

            if (ehList != null)
            {
                foreach (ElementHolder eh in ehList)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }
            }
            return ehList;
        }
    }
    /// <summary>
    /// Reducing wye: a straight cylinder for the first half of the main leg, then a wye body whose
    /// main leg is the other half, with the same diagonal centerlines as RoundWyeDraw.
    /// </summary>
    public class RoundReducingWyeDraw : RoundTeeDraw
    {
        public double angle;

        public RoundReducingWyeDraw()
            : base()
        {
        }

        public RoundReducingWyeDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double angle)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.angle = angle;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                DPoint3d offsetPoint = DPoint3d.FromXYZ(mainOffsetLength + mainLength, 0, 0);
                DPoint3d center = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                // Straight main segment of length mainLength/2 at the fitting start, with
                // mainPort's diameter at both ends. Its elements are added without a graphics type
                // being set here.
                Cylindrical mainCylinder = new Cylindrical(mainPort.Diameter, mainPort.Diameter, mainLength / 2.0, 0, center, DVector3d.FromXYZ(1.0, 0.0, 0.0));
                List<ElementHolder> mainCylinderEhList = mainCylinder.Create3DElements();
                if (mainCylinderEhList != null)
                {
                    ehList.AddRange(mainCylinderEhList);
                }

                // center moves to the end of the straight segment (e.g. X 5 for mainLength 10 and
                // offset 0), and the body's main leg is halved so that cylinder plus body still
                // cover mainLength.
                center = DPoint3d.FromXYZ(mainLength / 2 + mainOffsetLength, 0, 0);
                CoplanarThreePortComponent tee = new CoplanarThreePortComponent(mainPort.Diameter, runPort.Diameter, branchPort.Diameter, mainLength / 2.0, runLength, branchLength, center, DVector3d.FromXYZ(1.0, 0.0, 0.0), angle, -angle);
                List<ElementHolder> ehListTee = tee.Create3DElements();
                if (ehListTee != null)
                {
                    foreach (ElementHolder eh in ehListTee)
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(ehListTee);
                }
                // Add centerlines
                DPoint3d[] dp;
                dp = new DPoint3d[2];
                dp[0] = center;
                // Because center was moved, this centerline covers only the body's half of the
                // main leg, e.g. X 5 to 10 for mainLength 10 and offset 0.
                dp[1] = DPoint3d.FromXYZ(mainLength + mainOffsetLength, dp[0].Y, dp[0].Z);
                ElementHolder mainLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // The diagonals start at the full-length junction offsetPoint, not at the moved
                // center.
                dp[1] = DPoint3d.FromXYZ(dp[0].X + (runLength / Math.Sqrt(2.0)), dp[0].Y, -1.0 * (DPoint3d.Zero.Z + (runLength / Math.Sqrt(2.0))));
                ElementHolder runAngularLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                dp[1] = DPoint3d.FromXYZ(dp[0].X + (branchLength) / Math.Sqrt(2.0), dp[0].Y, DPoint3d.Zero.Z + (branchLength / Math.Sqrt(2.0)));
                ElementHolder branchLine = bmApp.CreateLineElement(dp[0], dp[1]);
                if (mainLine != null)
                {
                    mainLine.LineWeight = 1;
                    mainLine.LineStyle = 4;
                    mainLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(mainLine);
                }
                if (runAngularLine != null)
                {
                    runAngularLine.LineWeight = 1;
                    runAngularLine.LineStyle = 4;
                    runAngularLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(runAngularLine);
                }
                if (branchLine != null)
                {
                    branchLine.LineWeight = 1;
                    branchLine.LineStyle = 4;
                    branchLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(branchLine);
                }
            }
            catch (Exception e)
            {
            }
            return ehList;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            mainPort.Diameter = mainPort.Diameter + (2 * insulationThickness);
            runPort.Diameter = runPort.Diameter + (2 * insulationThickness);
            branchPort.Diameter = branchPort.Diameter + (2 * insulationThickness);

            ehList.AddRange(this.Create3DElements());

            if (ehList != null)
            {
                foreach (ElementHolder eh in ehList)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }
            }
            return ehList;
        }
    }
    /// <summary>
    /// Cross fitting drawn as one four-port body, with the main-run line on X and two opposite
    /// branches along +Z and -Z.
    /// </summary>
    public class RoundCrossDraw : RoundTeeDraw
    {
        public RoundCrossDraw()
            : base()
        {
        }

        /// <summary>
        /// Only one branch length and one branch port are taken, and both vertical branches use
        /// them.
        /// </summary>
        public RoundCrossDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                DPoint3d offsetPoint = DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0);
                DPoint3d center = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                // Symbol Direction (-90 & -270)
                double rotAngle1 = -90;
                double rotAngle2 = -270;
                // Four Port Component
                CoplanarFourPortComponent fourPort = new CoplanarFourPortComponent(mainPort.Diameter, runPort.Diameter, branchPort.Diameter,
                                                                                mainLength, runLength, branchLength, center, DVector3d.FromXYZ(1.0, 0.0, 0.0), rotAngle1, rotAngle2);
                List<ElementHolder> ehListFourPort = fourPort.Create3DElements();
                if (ehListFourPort != null)
                {
                    foreach (ElementHolder eh in ehListFourPort)
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(ehListFourPort);
                }
                // Add centerlines
                DPoint3d[] dp;
                dp = new DPoint3d[2];
                dp[0] = center;
                // Main centerline from the fitting start to the run end, e.g. X 2 to 20 for offset
                // 2, main 10 and run 8.
                dp[1] = DPoint3d.FromXYZ(runLength + mainLength + mainOffsetLength, dp[0].Y, dp[0].Z);
                ElementHolder mainLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // The upper branch centerline rises branchLength straight up from the junction.
                dp[1] = DPoint3d.FromXYZ(offsetPoint.x, offsetPoint.y, offsetPoint.z + branchLength);
                ElementHolder topLine = bmApp.CreateLineElement(dp[0], dp[1]);
                dp[0] = offsetPoint;
                // Since the junction's Z is 0, this end lands at Z = -branchLength, mirroring the
                // upper line.
                dp[1] = DPoint3d.FromXYZ(offsetPoint.x, offsetPoint.y, -1.0 * (offsetPoint.z + branchLength));
                ElementHolder bottomLine = bmApp.CreateLineElement(dp[0], dp[1]);
                if (mainLine != null)
                {
                    mainLine.LineWeight = 1;
                    mainLine.LineStyle = 4;
                    mainLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(mainLine);
                }
                if (topLine != null)
                {
                    topLine.LineWeight = 1;
                    topLine.LineStyle = 4;
                    topLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(topLine);
                }
                if (bottomLine != null)
                {
                    bottomLine.LineWeight = 1;
                    bottomLine.LineStyle = 4;
                    bottomLine.SetGraphicsType(BMdGraphicsType.CenterLine);
                    ehList.Add(bottomLine);
                }
            }
            catch (Exception e)
            {
            }
            return ehList;
        }

        /// <summary>
        /// Same in-place widening as the other fittings; DrawSideOutletCross overrides this so that
        /// its extra port is widened as well.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            mainPort.Diameter = mainPort.Diameter + (2 * insulationThickness);
            runPort.Diameter = runPort.Diameter + (2 * insulationThickness);
            branchPort.Diameter = branchPort.Diameter + (2 * insulationThickness);

            ehList.AddRange(this.Create3DElements());

            if (ehList != null)
            {
                foreach (ElementHolder eh in ehList)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }
            }
            return ehList;
        }
    }
}
