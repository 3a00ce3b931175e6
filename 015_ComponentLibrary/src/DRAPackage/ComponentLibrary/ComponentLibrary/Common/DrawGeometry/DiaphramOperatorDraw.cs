/*
 * Builds two solids stacked along +Z from the origin: a lower one of DiaOfBottomCylinder, and an
 * upper one of DiaOfTopCylinder whose length is LenOfTopCylinder. It then adds a point-string
 * element at the origin and marks every holder physical.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DiaphramOperatorDraw
    {
        protected BMApplication bmApp;
        protected double DiaOfBottomCylinder;
        protected double DiaOfTopCylinder;
        protected double LenOfTopCylinder;
        protected double TotalHeight;

        public DiaphramOperatorDraw(double DiaOfBottomCylinder, double DiaOfTopCylinder, double LenOfTopCylinder, double TotalHeight)
        {
            bmApp = new BMApplication();
            this.DiaOfBottomCylinder = DiaOfBottomCylinder;
            this.DiaOfTopCylinder = DiaOfTopCylinder;
            this.LenOfTopCylinder = LenOfTopCylinder;
            this.TotalHeight = TotalHeight;
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);
                DVector3d vector = DVector3d.FromXYZ(0, 0, 1);
                // Keeps the origin for the point string after startPoint is moved to the top
                // solid.
                DPoint3d endPoint = startPoint;
                // The lower solid takes what is left of TotalHeight. 100 and 30 give 70, and the
                // upper solid starts at z = 70, so the two together span TotalHeight. A
                // LenOfTopCylinder larger than TotalHeight makes this value negative.
                double len = TotalHeight - LenOfTopCylinder;
                SolidCylinder cylinder = new SolidCylinder(DiaOfBottomCylinder, DiaOfBottomCylinder, len, 0, startPoint, vector);
                elementHolders.AddRange(cylinder.Create3DElements());

                // Moves the start along the axis vector by len, which is the lower solid's end.
                startPoint = DPoint3d.FromXYZ(startPoint.x + vector.x * len, startPoint.y + vector.y * len, startPoint.z + vector.z * len);
                SolidCylinder cylinder2 = new SolidCylinder(DiaOfTopCylinder, DiaOfTopCylinder, LenOfTopCylinder, 0, startPoint, vector);
                elementHolders.AddRange(cylinder2.Create3DElements());

                bmApp = new BMApplication();
                ElementHolder elementHolder = bmApp.CreatePointStringElement(endPoint, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elementHolders.Add(elementHolder);

                foreach (var elementHolder2 in elementHolders)
                {
                    elementHolder2.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception)
            {
            }

            // On any exception, the holders added so far are returned instead, possibly none.
            return elementHolders;
        }
    }
}
