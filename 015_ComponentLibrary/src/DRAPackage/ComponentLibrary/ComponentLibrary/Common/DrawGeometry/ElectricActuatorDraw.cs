/*
 * Builds a solid and two plates stacked along +Z from the origin, all sized from TotalLen,
 * TopBoxLen and BaseCylinderDia. It then adds a point-string element at the origin and marks every
 * holder physical.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ElectricActuatorDraw
    {
        protected BMApplication bmApp;
        protected double TotalLen;
        protected double TopBoxLen;
        protected double BaseCylinderDia;

        public ElectricActuatorDraw(double TotalLen, double TopBoxLen, double BaseCylinderDia)
        {
            bmApp = new BMApplication();
            this.TotalLen = TotalLen;
            this.TopBoxLen = TopBoxLen;
            this.BaseCylinderDia = BaseCylinderDia;
        }
        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);
                DPoint3d endPoint = startPoint;

                // The solid takes the lower half of TotalLen.
                SolidCylinder cylinder = new SolidCylinder(BaseCylinderDia, BaseCylinderDia, TotalLen * 0.5, 0, startPoint, DVector3d.FromXYZ(0, 0, 1));
                elementHolders.AddRange(cylinder.Create3DElements());

                // The start heights 0.5 and 0.7 of TotalLen are the running sums of the fractions
                // 0.5, 0.2 and 0.3 used for the three pieces. With TotalLen 200, the pieces start
                // at z = 0, 100 and 140.
                startPoint = DPoint3d.FromXYZ(0, 0, TotalLen * 0.5);
                // This plate's second and third values are half those of the upper plate, so
                // TopBoxLen 80 gives 20 and 40 here against 40 and 80 above.
                Plate plate = new Plate(TotalLen * 0.2, TopBoxLen * 0.5 * 0.5, TopBoxLen * 0.5, 0, startPoint, DVector3d.FromXYZ(0, 0, 1));
                elementHolders.AddRange(plate.Create3DElements());

                startPoint = DPoint3d.FromXYZ(0, 0, TotalLen * 0.7);
                Plate plate1 = new Plate(TotalLen * 0.3, TopBoxLen * 0.5, TopBoxLen, 0, startPoint, DVector3d.FromXYZ(0, 0, 1));
                elementHolders.AddRange(plate1.Create3DElements());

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
            // An exception stops the build, and the partly filled list is returned.
            return elementHolders;
        }
    }
}
