/*
 * Draws a return bend: two parallel legs midLength apart in the XZ plane, joined by a torus of
 * radius midLength / 2, using the main diameter throughout. Create3DElements adds straight legs
 * when the legs reach past the bend radius, then adds the torus. CreateCenterLineElements traces
 * the same path as two lines and a three-point arc, and CreateInsulation redraws with a widened
 * diameter. Subclasses reuse these fields and both drawing methods.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ReturnBends : BaseGeometry
    {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double radius;
        protected double angle;
        /// <summary>
        /// Single tube diameter, taken from the main port, used for both legs and the bend;
        /// insulation grows it in place.
        /// </summary>
        protected double diameter;
        protected double mainOffset;
        protected double mainLength;
        /// <summary>
        /// Distance between the two legs' centerlines, which is twice the bend radius.
        /// </summary>
        protected double midLength;

        public ReturnBends(FluidPort mainPort, FluidPort runPort, double mainLength, double midLength, double angle)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            // The bend spans the gap between the legs, so its radius is half of midLength.
            radius = midLength / 2;
            this.diameter = mainPort.Diameter;
            this.midLength = midLength;
            this.angle = angle;
            mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
            // mainLength counts from the end of the main end prep. The given port objects are
            // stored as passed.
            this.mainLength = mainLength - mainOffset;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                Double remLength = 0;
                DPoint3d startPoint = DPoint3d.Zero;
                // Straight legs exist only when the leg is longer than the bend radius. For
                // example, mainLength 100 and midLength 60 give radius 30 and straights of 70,
                // with the torus starting at X = mainOffset + 70. Otherwise remLength stays 0 and
                // the torus starts at mainOffset.
                if (midLength < 2 * mainLength)
                {
                    remLength = mainLength - midLength /2;
                    double cylLength = remLength;
                    startPoint = DPoint3d.FromXYZ(mainOffset, 0, 0);
                    // Both straights start at mainOffset, one at Z = 0 and one at Z = midLength,
                    // each with a negative length along its port's direction.
                    Cylindrical cylinder = new Cylindrical(diameter, diameter, -cylLength, 0, startPoint, mainPort.Direction);
                    List<ElementHolder> cy = cylinder.Create3DElements();
                    if (cy != null)
                    {
                        returnEhList.AddRange(cy);
                    }
                    startPoint = DPoint3d.FromXYZ(mainOffset, 0, midLength);
                    Cylindrical cylinder1 = new Cylindrical(diameter, diameter, -cylLength, 0, startPoint, runPort.Direction);
                    List<ElementHolder> cy1 = cylinder1.Create3DElements();
                    if (cy1 != null)
                    {
                        returnEhList.AddRange(cy1);
                    }
                }
                startPoint = DPoint3d.FromXYZ(mainOffset + remLength, 0, 0);
                Torus torus = new Torus(radius, diameter / 2, Angle.FromDegrees(angle), startPoint, DVector3d.FromXYZ(1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                List<ElementHolder> to = torus.Create3DElements();
                if (to != null)
                {
                    returnEhList.AddRange(to);
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, and the elements made so far are returned.
            return returnEhList;
        }
        public virtual List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                Double remLength = 0;
                // The leg lines take each port's location but force X to mainOffset and run
                // remLength along +X.
                if (midLength < 2 * mainLength)
                {
                    remLength = mainLength - midLength /2;
                    double cylLength = remLength;
                    // for main port
                    DPoint3d startPoint = mainPort.Location;
                    startPoint.X = mainOffset;
                    DPoint3d endPoint = startPoint;
                    endPoint.X = endPoint.X + cylLength;
                    ElementHolder element = bmApp.CreateLineElement(startPoint, endPoint);
                    returnEhList.Add(element);
                    // for run port
                    startPoint = runPort.Location;
                    startPoint.X = mainOffset;
                    endPoint = startPoint;
                    endPoint.X = endPoint.X + cylLength;
                    element = bmApp.CreateLineElement(startPoint, endPoint);
                    returnEhList.Add(element);
                }
                // The arc goes from the bend start on the main leg, through the apex at X =
                // mainOffset + mainLength (remLength plus radius), to the bend start on the other
                // leg. In the example above the apex lies 100 past mainOffset at Z = 30.
                DPoint3d sp = DPoint3d.FromXYZ(mainOffset + remLength, 0, 0);
                DPoint3d mp = DPoint3d.FromXYZ(mainOffset + mainLength, 0, midLength/2);
                DPoint3d ep = DPoint3d.FromXYZ(mainOffset + remLength, 0, midLength );
                DPoint3d[] p = new DPoint3d[3];
                p[0] = sp;
                p[1] = mp;
                p[2] = ep;
                ElementHolder ehCenterLine = bmApp.CreateArcElementByPoints(p[0], mp, p[2]);
                if (ehCenterLine != null)
                {
                    returnEhList.Add(ehCenterLine);
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, and the lines made so far are returned.
            return returnEhList;
        }
        /// <summary>
        /// Each call widens diameter again by twice the thickness, because the field keeps the
        /// widened value.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            diameter = diameter + (insulationThickness * 2);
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
