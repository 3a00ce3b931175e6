/*
 * Draws a point-of-use return bend: the ReturnBends geometry plus a branch pipe leaving the bend's
 * apex at (mainLength, 0, midLength / 2) along +Y. Create3DElements and CreateCenterLineElements
 * take the base result and append the branch part. CreateInsulation widens both diameters and
 * redraws through Create3DElements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawPointOfUseBend : ReturnBends
    {
        protected FluidPort branchPort;
        protected double branchLength;
        protected double branchOffset;
        protected double branchDiameter;
        public DrawPointOfUseBend(FluidPort mainPort, FluidPort runPort, FluidPort branchPort,
            double mainLength, double midLength, double branchLength, double angle)
            :base(mainPort,runPort,mainLength,midLength,angle)
        {
            this.branchPort = branchPort;
            branchOffset = BMEndPrepHelper.GetEndPrepLength(branchPort);
            // Branch length counts from the end of the branch port's end prep.
            this.branchLength = branchLength - branchOffset;
            branchDiameter = this.branchPort.Diameter;
        }
         public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            try
            {
                // The base drawing catches its own exceptions, so a failure there yields a shorter
                // list but the branch is still added.
                returnEhList = base.Create3DElements();
                DPoint3d startPoint = DPoint3d.FromXYZ(mainLength, 0, midLength /2);
                Cylindrical cylinder1 = new Cylindrical(branchDiameter, branchDiameter,
                    branchLength, 0, startPoint, DVector3d.FromXYZ(0, 1, 0));
                List<ElementHolder> cy = cylinder1.Create3DElements();
                if (cy != null)
                {
                    returnEhList.AddRange(cy);
                }
                
            }
            catch (Exception)
            {
            }
            return returnEhList;
        }
        public override List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> returnEhList = base.CreateCenterLineElements();
            DPoint3d startPoint = DPoint3d.FromXYZ(mainLength, 0, midLength / 2);
            DPoint3d endPoint = startPoint;
            // startPoint.Y is 0, so this gives a centerline exactly branchLength long along +Y.
            endPoint.Y = branchLength;
            ElementHolder element = bmApp.CreateLineElement(startPoint, endPoint);
            returnEhList.Add(element);
            return returnEhList;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> returnEhList = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // Widens the shared diameter used by the bend and its legs, and the branch diameter.
            // Adding back branchOffset makes the insulated branch span the full given branch
            // length; these changes stay on the object, so repeated calls compound.
            diameter = diameter + (insulationThickness * 2);
            branchDiameter = branchDiameter + (insulationThickness * 2);
            branchLength = branchLength+  branchOffset;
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
