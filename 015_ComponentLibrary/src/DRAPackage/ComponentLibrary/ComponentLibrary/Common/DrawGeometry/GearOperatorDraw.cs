/*
 * Builds a gear-operator shape along +Y: an upright solid from the origin, a plate offset near its
 * top, and a hand wheel made by HandWheelDraw from WheelDiameter, HorCylinderLen and a computed
 * position. No point-string element is added here. The list holds only these parts, all marked
 * physical.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class GearOperatorDraw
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

        public GearOperatorDraw(double BaseCylinderLen, double HeightFromCenter, double WheelDiameter, double HorCylinderLen, double HorCylinderDia, double BoxLength, double BoxHeight, double BoxThickness)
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
                DVector3d ad = DVector3d.FromXYZ(0, 1, 0);
                DPoint3d position = DPoint3d.FromXYZ(0, 0, 0);
                SolidCylinder baseCylinder = new SolidCylinder(HorCylinderDia, HorCylinderDia, BaseCylinderDia, 0, position, ad);
                elementHolders.AddRange(baseCylinder.Create3DElements());

                //Creating Plate
                position = DPoint3d.FromXYZ(0, BaseCylinderLen - BoxHeight * 0.5, -BoxLength * 0.25);
                Plate plate = new Plate(BoxHeight, BoxThickness, BoxLength, 0.0, position, ad);
                elementHolders.AddRange(plate.Create3DElements());

                //Creating Horizontal Cylinders
                position = DPoint3d.FromXYZ(-BoxLength * 0.25, BaseCylinderLen, BoxThickness * 0.5);
                // Only an exact 0.0 picks the defaults 20 and 10. Negative values pass unchanged.
                // The fields themselves are overwritten, so later calls see the defaults.
                if (0.0 == WheelDiameter)
                {
                    WheelDiameter = 20;
                }
                if (0.0 == HorCylinderLen)
                {
                    HorCylinderLen = 10;
                }
                HandWheelDraw handWheelDraw = new HandWheelDraw(WheelDiameter, HorCylinderLen, position);
                elementHolders.AddRange(handWheelDraw.Create3DElements());

                // This runs after HandWheelDraw's holders are added, so they are marked physical
                // too.
                foreach (var elementHolder in elementHolders)
                {
                    elementHolder.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception)
            {
            }
            // An exception ends the build early and returns the holders made so far.
            return elementHolders;
        }
    }
}
