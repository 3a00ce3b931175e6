/*
 * Builds a single solid from the origin along +Y with the given diameter and length, adds a
 * point-string element at the origin, marks both physical and returns them.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ReliefOperatorDraw
    {
        protected BMApplication bmApp;
        protected double BaseCylinderLen;
        protected double BaseCylinderDia;

        public ReliefOperatorDraw(double BaseCylinderLen, double BaseCylinderDia)
        {
            bmApp = new BMApplication();
            this.BaseCylinderLen = BaseCylinderLen;
            this.BaseCylinderDia = BaseCylinderDia;
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                //Creating Base Cylinder
                DPoint3d position = DPoint3d.FromXYZ(0, 0, 0);
                // The solid's axis is +Y, while the point string only gets the -X and +Z vectors
                // passed to CreatePointStringElement.
                SolidCylinder baseCylinder = new SolidCylinder(BaseCylinderDia, BaseCylinderDia, BaseCylinderLen, 0, position, DVector3d.FromXYZ(0, 1, 0));
                elementHolders.AddRange(baseCylinder.Create3DElements());

                bmApp = new BMApplication();
                ElementHolder elementHolder = bmApp.CreatePointStringElement(position, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elementHolders.Add(elementHolder);

                foreach (var eh in elementHolders)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception)
            {
            }
            // An exception returns whatever was added before it, possibly nothing.
            return elementHolders;
        }
    }
}
