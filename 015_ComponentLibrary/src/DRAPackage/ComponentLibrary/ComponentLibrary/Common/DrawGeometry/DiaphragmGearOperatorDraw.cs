/*
 * Builds a gear-operator shape: an upright solid from the origin along +Z, a plate near its top,
 * and two solids running along -X at height BaseCylinderLen, the second one sized by
 * WheelDiameter. A point-string element is added at the origin, and each holder is marked
 * physical. The constructor stores the eight sizes and Create3DElements only reads them, so
 * repeated calls give the same geometry.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DiaphragmGearOperatorDraw
    {
        protected BMApplication bmApp;
        protected double BaseCylinderLen;
        protected double HeightFromCenter;
        protected double WheelDiameter;
        protected double HorCylinderLen;
        protected double HorCylinderDia;
        protected double BoxLength;
        protected double BoxHeight;
        protected double BoxThickness;

        public DiaphragmGearOperatorDraw(double BaseCylinderLen, double HeightFromCenter, double WheelDiameter, double HorCylinderLen, double HorCylinderDia, double BoxLength, double BoxHeight, double BoxThickness)
        {
            bmApp = new BMApplication();
            this.BaseCylinderLen = BaseCylinderLen;
            this.HeightFromCenter = HeightFromCenter;
            this.WheelDiameter = WheelDiameter;

            this.HorCylinderLen = HorCylinderLen;
            this.HorCylinderDia = HorCylinderDia;

            this.BoxLength = BoxLength;
            this.BoxHeight = BoxHeight;
            this.BoxThickness = BoxThickness;
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                //Creating Base Cylinder
                double BaseCylinderDia = this.BaseCylinderLen + this.HeightFromCenter;
                DVector3d ad = DVector3d.FromXYZ(0, 0, 1);
                DPoint3d position = DPoint3d.FromXYZ(0, 0, 0);
                // Holds the origin for the point string, since position is later replaced rather
                // than changed.
                DPoint3d BaseCylinderCenter = position;
                SolidCylinder baseCylinder = new SolidCylinder(HorCylinderDia, HorCylinderDia, BaseCylinderDia, 0, position, ad);
                elementHolders.AddRange(baseCylinder.Create3DElements());


                //Creating Plate
                position = DPoint3d.FromXYZ(0, 0, this.BaseCylinderLen - BoxHeight * 0.25);
                Plate plate = new Plate(BoxHeight, BoxThickness, BoxLength, 0.0, position, ad);
                elementHolders.AddRange(plate.Create3DElements());

                //Creating Horizontal Cylinders
                ad = DVector3d.FromXYZ(-1, 0, 0);
                // The first horizontal solid starts on the upright axis at height BaseCylinderLen
                // and runs HorCylinderLen along -X.
                position = DPoint3d.FromXYZ(0, 0, this.BaseCylinderLen);
                SolidCylinder cylinder = new SolidCylinder(HorCylinderDia, HorCylinderDia, HorCylinderLen, 0, position, ad);
                elementHolders.AddRange(cylinder.Create3DElements());

                ad = DVector3d.FromXYZ(-1, 0, 0);
                // The second solid starts where the first ends. HorCylinderLen 60 puts it at x =
                // -60, and it is a fifth as long, 12.
                position = DPoint3d.FromXYZ(0 - HorCylinderLen, 0, this.BaseCylinderLen);
                SolidCylinder HandWheel = new SolidCylinder(WheelDiameter, WheelDiameter, HorCylinderLen * 0.2, 0, position, ad);
                elementHolders.AddRange(HandWheel.Create3DElements());

                bmApp = new BMApplication();
                ElementHolder elementHolder = bmApp.CreatePointStringElement(BaseCylinderCenter, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elementHolders.Add(elementHolder);

                foreach (var elementHolder2 in elementHolders)
                {
                    elementHolder2.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception)
            {
            }
            // An exception ends the building early and returns whatever was added, possibly
            // nothing.
            return elementHolders;
        }
    }
}
