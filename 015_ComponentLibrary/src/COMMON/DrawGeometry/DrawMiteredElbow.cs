/*
 * Builds a mitered elbow from a chain of MiterPipe segments that step through the bend angle in
 * equal cuts, with the diameter tapering evenly from the main port to the run port. The second
 * constructor fits the radius to the shorter leg and gives the surplus of the longer leg to a
 * straight end pipe. Create3DElements lays a first half-cut piece from mainOffset, then the
 * full-cut middle pieces, then a last half-cut piece that carries the run end pipe.
 * CreateInsulation redraws with widened port diameters.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawMiteredElbow : BaseGeometry
    {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double radius;
        protected double angle;
        protected int mitercuts;
        protected double mainLength;
        protected double runLength;
        protected double mainEndPipeLength;
        protected double runEndPipeLength;
        protected double mainOffset;
        protected double runOffset;

        /// <summary>
        /// Takes the radius directly; leg lengths, offsets and end pipe lengths stay zero.
        /// </summary>
        public DrawMiteredElbow(FluidPort mainPort, FluidPort runPort, double angle, double radius, int mitercuts)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.radius = radius;
            this.angle = angle;
            this.mitercuts = mitercuts;
        }

        public DrawMiteredElbow(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength, double angle, int mitercuts)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.mainLength = mainLength;
            this.runLength = runLength;
            this.angle = angle;
            this.mitercuts = mitercuts;
            mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            mainEndPipeLength = 0;
            runEndPipeLength = 0;
            this.mainLength = mainLength - mainOffset;
            this.runLength = runLength - runOffset;

            // Radius is the shorter leg / tan(angle / 2), so legs 100 and 80 at 90 degrees give
            // radius 80.
            if (this.mainLength > this.runLength)
            {
                radius = this.runLength / Math.Tan(Angle.DegreesToRadians(this.angle / 2));
            }
            else
            {
                radius = this.mainLength/ Math.Tan(Angle.DegreesToRadians(this.angle / 2));
            }

            // Only the longer leg gets a straight: here 100 - 80 * tan(45) = 20. Equal legs leave
            // both straights at zero.
            if (this.mainLength > this.runLength)
            {
                mainEndPipeLength = this.mainLength - radius * Math.Tan(Angle.DegreesToRadians(this.angle / 2));
            }
            else
                if (this.runLength > this.mainLength)
                {
                    runEndPipeLength = this.runLength - radius * Math.Tan(Angle.DegreesToRadians(this.angle / 2));
                }
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                // Each piece turns by angle / mitercuts and each cut end takes half that; diff is
                // the diameter drop per piece. For example, 90 degrees with 3 cuts gives 30 degree
                // steps, 15 degree end cuts and four pieces in all.
                Angle cutAngle = Angle.FromDegrees(angle / mitercuts);
                Angle halfCutAngle = Angle.FromProductOf(cutAngle, 0.5);
                double diff = (mainPort.Diameter - runPort.Diameter) / mitercuts;

                Angle theta;
                theta = cutAngle;
                double dx, dy;
                dx = mainPort.Diameter;
                dy = mainPort.Diameter - diff;
                // (radius + mean piece radius) * tan(half cut) is the piece's length on the
                // outside of the bend. Only the first piece also gets the main end pipe added.
                double maincutlen = (radius + ((dx + dy) / 4)) * halfCutAngle.Tan + mainEndPipeLength;
                // incut works out to 2 * (radius * tan(half cut) + mainEndPipeLength), so incut /
                // 2, used just below, is this first piece's centerline length.
                double incut = 2 * maincutlen - ((dx + dy) / 2) * halfCutAngle.Tan;
                DVector3d wd = mainPort.Direction;
                wd.NegateInPlace();
                DPoint3d startpoint = DPoint3d.FromXYZ(mainOffset, 0, 0);
                MiterPipe miterpipe = new MiterPipe(dx, dy, maincutlen, Angle.FromDegrees(0), halfCutAngle, startpoint, wd, DVector3d.FromXYZ(0, 1, 0));
                returnEhList.AddRange(miterpipe.Create3DElements());
                startpoint = DPoint3d.FromXYZ(mainOffset + incut / 2, 0, 0);
                // Middle pieces are cut at both ends, and incut reduces to 2 * radius * tan(half
                // cut), the centerline distance between miter joints. Each start point moves that
                // far along direction theta, and theta then grows by one cut.
                for (int mitercut = 1; mitercut < mitercuts; mitercut++)
                {
                    dx = dy; dy = dy - diff;
                    maincutlen = ((radius + (dx + dy) / 4) * halfCutAngle.Tan) * 2;
                    incut = maincutlen - ((dx + dy) / 2) * halfCutAngle.Tan;
                    wd = DVector3d.FromSpherical(1, Angle.Zero, theta);
                    MiterPipe mp = new MiterPipe(dx, dy, maincutlen, halfCutAngle, halfCutAngle, startpoint, wd, DVector3d.FromXYZ(0, 1, 0));
                    returnEhList.AddRange(mp.Create3DElements());
                    startpoint = DPoint3d.FromSphericalOffset(ref startpoint, incut, Angle.Zero, theta);
                    theta = theta + cutAngle;
                }
                wd = runPort.Direction;
                wd.NegateInPlace();
                // The last piece uses the run diameter plus the run end pipe. Its start moves
                // incut / 2, which equals radius * tan(half cut) + runEndPipeLength, and it is
                // drawn back along the reversed run port direction.
                maincutlen = (radius + ((runPort.Diameter + dy) / 4)) * halfCutAngle.Tan + runEndPipeLength;
                incut = 2 * maincutlen - ((runPort.Diameter + dy) / 2) * halfCutAngle.Tan;
                startpoint = DPoint3d.FromSphericalOffset(ref startpoint, incut / 2, Angle.Zero, theta);
                MiterPipe lastMiterPipe = new MiterPipe(runPort.Diameter, dy, maincutlen, Angle.FromDegrees(0), halfCutAngle, startpoint, wd, DVector3d.FromXYZ(0, -1, 0));
                returnEhList.AddRange(lastMiterPipe.Create3DElements());
            }
            catch (Exception)
            {
            }
            // Exceptions end drawing silently and return the pieces made so far.
            return returnEhList;
        }
        /// <summary>
        /// Widens both port diameters by twice the thickness, redraws, and marks the result as
        /// insulation. The widening stays on the ports, so repeated calls add up.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {

            List<ElementHolder> returnEhList = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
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
            return returnEhList;
        }
    }
}
