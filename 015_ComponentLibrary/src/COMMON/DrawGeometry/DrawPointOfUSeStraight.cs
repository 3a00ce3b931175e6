/*
 * Draws a point-of-use return bend whose branch leaves the bend's apex at (mainLength, 0,
 * midLength / 2) and continues outward along +X, in line with the bend's far side.
 * Create3DElements and CreateCenterLineElements take the ReturnBends result and append the branch
 * part. CreateInsulation widens both diameters and redraws through Create3DElements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawPointOfUSeStraight : ReturnBends
    {
        protected FluidPort branchPort;
        protected double branchLength;
        protected double branchOffset;
        protected double branchDiameter;
        public DrawPointOfUSeStraight(FluidPort mainPort, FluidPort runPort, FluidPort branchPort,
            double mainLength, double midLength, double branchLength, double angle)
            : base(mainPort, runPort, mainLength, midLength, angle)
        {
            this.branchPort = branchPort;
            branchOffset = BMEndPrepHelper.GetEndPrepLength(branchPort);
            // Branch length counts from the end of the branch port's end prep.
            this.branchLength = branchLength - branchOffset;
            branchDiameter = this.branchPort.Diameter;
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnEhList1 = new List<ElementHolder>();
            try
            {
                // The base drawing catches its own exceptions, so the branch is appended even if
                // part of the base failed.
                returnEhList1 = base.Create3DElements();
                DPoint3d startPoint = DPoint3d.FromXYZ(mainLength, 0, midLength / 2);
                Cylindrical cylinder1 = new Cylindrical(branchDiameter, branchDiameter,
                    branchLength, 0, startPoint, DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> cy = cylinder1.Create3DElements();
                if (cy != null)
                {
                    returnEhList1.AddRange(cy);
                }
            }
            catch (Exception)
            {
            }
            return returnEhList1;
        }
        public override List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> returnEhList1 = base.CreateCenterLineElements();
            DPoint3d startPoint = DPoint3d.FromXYZ(mainLength, 0, midLength / 2);
            DPoint3d endPoint = startPoint;
            // The branch centerline runs branchLength along +X from the apex.
            endPoint.X = startPoint.X + branchLength;
            ElementHolder element = bmApp.CreateLineElement(startPoint, endPoint);
            returnEhList1.Add(element);
            return returnEhList1;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> returnEhList1 = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // Widens the shared bend diameter and the branch diameter, and restores branchOffset
            // so the insulated branch spans the full given length. These changes remain on the
            // object, so repeated calls compound.
            diameter = diameter + (insulationThickness * 2);
            branchDiameter = branchDiameter + (insulationThickness * 2);
            branchLength = branchLength + branchOffset;
            returnEhList1 = Create3DElements();
            if (returnEhList1 != null)
            {
                foreach (ElementHolder ehItem in returnEhList1)
                {
                    ehItem.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }
            return returnEhList1;
        }
    }
}
