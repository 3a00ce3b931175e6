/*
 * Builds the solid, centerline and insulation geometry of a pipe elbow. It works in a local frame
 * where the main leg runs along +X from its end-prep offset and the bend turns in the XZ plane.
 * The constructors fix the bend radius in one of two ways: derived from the shorter leg, so that
 * the arc's tangent length uses that leg up, or given directly. Create3DElements splits each leg
 * into a straight pipe plus the tangent length of a torus, and stores the run straight's end
 * points. CreateCenterLineElements reuses those stored points and the main straight length, so its
 * output is meaningful only after Create3DElements has run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawElbow : BaseGeometry
    {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double radius;
        protected double angle;
        /// <summary>
        /// Angle in degrees passed to the trimmed Torus overload and used to tilt the cut line at
        /// the run end; zero or less means an untrimmed bend.
        /// </summary>
        protected double trimAngle;
        protected double mainDiameter;
        protected double runDiameter;
        protected double mainLength;
        protected double runLength;
        protected double mainOffset;
        protected double runOffset;
        /// <summary>
        /// Straight pipe length left on each leg once the bend's tangent length is taken off.
        /// Create3DElements sets these and CreateCenterLineElements reads them.
        /// </summary>
        protected double mainEndPipeLength;
        protected double runEndPipeLength;
        /// <summary>
        /// Outer and inner end of the run straight, filled in by Create3DElements. The inner end is
        /// also where the centerline arc stops.
        /// </summary>
        protected DPoint3d endLocationStart = DPoint3d.FromXYZ(0, 0, 0);
        protected DPoint3d endLocationEnd = DPoint3d.FromXYZ(0, 0, 0);

        /// <summary>
        /// Sets only the radius, angle and both diameters. Ports, leg lengths and offsets keep
        /// their defaults.
        /// </summary>
        public DrawElbow(double radius, double diameter, double angle)
        {
            this.radius = radius;
            this.angle = angle;
            mainDiameter = diameter;
            runDiameter = diameter;
            mainEndPipeLength = 0;
            runEndPipeLength = 0;
        }

        public DrawElbow(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength, double angle)
        {
            BMECApi api = BMECApi.Instance;
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            // End-prep lengths are taken off each leg, so all later lengths count from where the
            // pipe body starts. mainOffset is also the X where the first straight begins.
            mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            this.angle = angle;
            mainEndPipeLength = 0;
            runEndPipeLength = 0;
            this.mainDiameter = this.mainPort.Diameter;
            this.runDiameter = this.runPort.Diameter;
            this.mainLength = mainLength - mainOffset;
            this.runLength = runLength - runOffset;
            // The radius makes the arc's tangent length, radius * tan(angle / 2), equal the
            // shorter leg. For example, a 90 degree bend with legs 100 and 80 gives tan(45) = 1
            // and radius 80, leaving a straight of 20 on the main leg. Equal legs use the main
            // leg.
            if (this.mainLength > this.runLength)
            {
                radius = this.runLength / Math.Tan(Angle.DegreesToRadians(this.angle / 2));
            }
            else
            {
                radius = this.mainLength/ Math.Tan(Angle.DegreesToRadians(this.angle / 2));
            }
        }

        public DrawElbow(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength, double angle, double radius)
            : this(mainPort, runPort, mainLength, runLength, angle)
        {
            // The radius from the base constructor is the largest that fits both legs. A larger
            // requested radius raises an error message, but the requested value is still kept.
            if (this.radius < radius)
            {
                Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage(CommonLocalized.INVALID_MAJOR_RADIUS, null, false);
            }
            this.radius = radius;
        }

        public DrawElbow(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength, double angle, double trimAngle, double radius)
            : this(mainPort, runPort, mainLength, runLength, angle)
        {
            // Here the requested radius replaces the fitted one without the size check that the
            // six-argument constructor performs.
            this.trimAngle = trimAngle;
            this.radius = radius;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                bmApp.CreateGatheredElement();
                BMechEndData endInfo = new BMechEndData();
                if (angle==180) // Special case to handle end full return bend (cut back using end length)
                {
                    // For 180 degrees the cut back on each leg is the radius itself instead of
                    // radius * tan(90 degrees).
                    mainEndPipeLength = mainLength - radius;
                    runEndPipeLength = runLength - radius;
                }
                else
                {
                    // Straight length is the leg minus the tangent length. With legs 100 and 80,
                    // radius 80 and 90 degrees, this gives 20 and 0.
                    mainEndPipeLength = mainLength - radius * Math.Tan(Angle.DegreesToRadians(angle / 2));
                    runEndPipeLength = runLength - radius * Math.Tan(Angle.DegreesToRadians(angle / 2));
                }
                DPoint3d startPoint = new DPoint3d(mainOffset, 0, 0);
                DVector3d direction = new DVector3d(1, 0, 0);
                DVector3d weightDirection = new DVector3d(0, 0, 1);
                // The main straight is drawn only when it is long enough for its size: over 0.02
                // for diameters up to 10, and over 0.1 for larger ones. Otherwise the torus starts
                // right at mainOffset.
                if ((mainPort.Diameter <= 10 && mainEndPipeLength > 0.02) || (mainPort.Diameter > 10 && mainEndPipeLength > 0.1))
                {
                    Cylindrical cylinder1 = new Cylindrical(mainPort.Diameter, mainPort.Diameter, mainEndPipeLength, 0, startPoint, direction);
                    List<ElementHolder> cy = cylinder1.Create3DElements();
                    if (cy != null)
                    {
                        returnEhList.AddRange(cy);
                    }
                    // Moving the start point to the end of the straight makes the torus begin
                    // where the pipe ends.
                    startPoint.X = startPoint.X + mainEndPipeLength;
                }
                Torus torus = null;
                // The whole bend uses the main port's diameter as its tube size. A positive
                // trimAngle selects the trimmed torus overload.
                if (trimAngle > 0)
                    torus = new Torus(radius, mainPort.Diameter / 2, Angle.FromDegrees(angle), Angle.FromDegrees(trimAngle), startPoint, direction, weightDirection);
                else
                    torus = new Torus(radius, mainPort.Diameter / 2, Angle.FromDegrees(angle), startPoint, direction, weightDirection);
                List<ElementHolder> to = torus.Create3DElements();
                if (to != null)
                {
                    returnEhList.AddRange(to);
                }
                if (angle==180)
                {
                    // For 180 degrees the run straight sits on the return side at Z = 2 * radius,
                    // shifted in X by the difference between the two straight lengths.
                    endLocationStart = DPoint3d.FromXYZ(runOffset + mainEndPipeLength - runEndPipeLength, 0, radius * 2);
                }
                else
                {
                    // Otherwise the run leg is laid out from the legs' intersection at X =
                    // mainLength + mainOffset, at the bend angle. For 90 degrees cos is 0, so the
                    // point is (mainLength + mainOffset, 0, runLength).
                    endLocationStart = DPoint3d.FromXYZ(mainLength+mainOffset + runLength * Math.Cos((angle * Math.PI) / 180), 0, runLength * Math.Sin((angle * Math.PI) / 180));
                }
                // The run straight is drawn from that outer point back toward the bend, along the
                // reversed run port direction; endLocationEnd is its inner end.
                direction = this.runPort.Direction;
                direction.NegateInPlace();
                weightDirection = this.runPort.Orientation;
                endLocationEnd.X = endLocationStart.X + direction.X * runEndPipeLength;
                endLocationEnd.Y = endLocationStart.Y + direction.Y * runEndPipeLength;
                endLocationEnd.Z = endLocationStart.Z + direction.Z * runEndPipeLength;

                // With a trim, the inner end moves to where a three-point arc from the origin to
                // (mainLength, 0, runLength) crosses a short line across the run end tilted by
                // trimAngle. If PathIntersect does not return 0, the untrimmed point stays.
                if (trimAngle > 0)
                {
                    DPoint3d intPoint = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d sp = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d mp = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d ep = DPoint3d.FromXYZ(mainLength, 0, runLength);
                    mp.X = mp.X + radius * Math.Sin(Angle.DegreesToRadians(angle / 2));
                    mp.Z = radius - (radius * Math.Cos(Angle.DegreesToRadians(angle / 2)));
                    ElementHolder returnArc = bmApp.CreateArcElementByPoints(sp, mp, ep);
                    sp = DPoint3d.FromXYZ(mainLength - mainPort.Diameter / 2, 0, runLength - mainPort.Diameter * Math.Tan(Angle.DegreesToRadians(trimAngle)));
                    ep = DPoint3d.FromXYZ(mainLength + mainPort.Diameter / 2, 0, runLength);
                    ElementHolder returnLine = bmApp.CreateLineElement(sp, ep);
                    if (bmApp.PathIntersect(ref intPoint, returnArc, returnLine, 5) == 0)
                    {
                        endLocationEnd.X = intPoint.X;
                        endLocationEnd.Y = intPoint.Y;
                        endLocationEnd.Z = intPoint.Z;
                    }
                }
                // The run straight only has to be longer than 0.001, unlike the size-dependent
                // limits on the main straight.
                if (runEndPipeLength > 0.001)
                {
                    Cylindrical cylinder1 = new Cylindrical(runPort.Diameter, runPort.Diameter, runEndPipeLength, 0, endLocationStart, direction);
                    List<ElementHolder> cy = new List<ElementHolder>(cylinder1.Create3DElements());
                    if (cy != null)
                    {
                        returnEhList.AddRange(cy);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception ends drawing silently, so the caller gets whatever elements were added
            // before it, possibly none.
            return returnEhList;
        }
        /// <summary>
        /// Returns a main-leg line, the bend arc and a run-leg line. It uses mainEndPipeLength,
        /// endLocationStart and endLocationEnd as Create3DElements left them; before that call they
        /// are all zero.
        /// </summary>
        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                DPoint3d startPoint = new DPoint3d(mainOffset, 0, 0);
                DPoint3d endPoint = new DPoint3d(mainEndPipeLength, 0, 0);
                DVector3d di = new DVector3d(1, 0, 0);
                DVector3d we = new DVector3d(0, 0, 1);
                // The main line is skipped for straights of 0.001 or less, and the arc then starts
                // at mainOffset.
                if (mainEndPipeLength > 0.001)
                {
                    ElementHolder element = bmApp.CreateLineElement(startPoint, endPoint);
                    returnEhList.Add(element);
                    startPoint.X = startPoint.X + mainEndPipeLength;
                }
                DPoint3d sph = startPoint;
                sph.Z = sph.Z + radius;
                DPoint3d mph = startPoint;
                mph.X = mph.X + radius * Math.Sin(Angle.DegreesToRadians(angle / 2));
                mph.Z = radius - (radius * Math.Cos(Angle.DegreesToRadians(angle / 2)));
                // The arc runs from the start point, through a point at half the bend angle, to
                // the run straight's inner end, so a trimmed end point shortens the arc as well.
                ElementHolder arc1 = bmApp.CreateArcElementByPoints(startPoint, mph, endLocationEnd);
                if (arc1 != null)
                {
                    returnEhList.Add(arc1);
                }
                // The run line joins the same two points that bound the run cylinder.
                if (runEndPipeLength > 0.001)
                {
                    ElementHolder line = bmApp.CreateLineElement(endLocationStart, endLocationEnd);
                    if (line != null)
                    {
                        returnEhList.Add(line);
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnEhList;
        }
        /// <summary>
        /// Draws the same elbow with both port diameters widened by twice the thickness and marks
        /// each element as insulation. The widened diameters stay on this object's ports, so each
        /// further call widens them again.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            // drawInsulationFlag is set only while the insulation redraw runs.
            drawInsulationFlag = true;
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            mainPort.Diameter = mainPort.Diameter + (insulationThickness * 2);
            runPort.Diameter = runPort.Diameter + (insulationThickness * 2);
            returnEhList = Create3DElements();
            if (returnEhList != null)
            {
                foreach (ElementHolder ehItem in returnEhList)
                {
                    ehItem.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }
            drawInsulationFlag = false;
            return returnEhList;
        }
    }
}
