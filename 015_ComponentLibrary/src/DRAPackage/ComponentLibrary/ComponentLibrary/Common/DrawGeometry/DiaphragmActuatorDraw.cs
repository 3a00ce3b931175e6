/*
 * Builds an actuator shape from six sizes: a thin stem rising along +Z from the origin, a wider
 * collar and a plate at its top, then a second stem and a three-piece head running along -Y. Each
 * part starts where the previous one ends, because startPoint is advanced by that part's length
 * along the current direction before the next solid is made. A point-string element is added at
 * the origin, and every holder is marked as physical graphics.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DiaphragmActuatorDraw
    {
        protected BMApplication bmApp;
        protected double DistanceToPlate;
        protected double HalfLenOfPlate;
        protected double DistanceToActuator;
        protected double ActuatorDiameter;
        protected double Distance1FromCylinder;
        protected double Distance2FromCylinder;

        public DiaphragmActuatorDraw(double DistanceToPlate, double HalfLenOfPlate, double DistanceToActuator, double ActuatorDiameter, double Distance1FromCylinder, double Distance2FromCylinder)
        {
            bmApp = new BMApplication();
            this.DistanceToPlate = DistanceToPlate;
            this.HalfLenOfPlate = HalfLenOfPlate;
            this.DistanceToActuator = DistanceToActuator;
            this.ActuatorDiameter = ActuatorDiameter;
            this.Distance1FromCylinder = Distance1FromCylinder;
            this.Distance2FromCylinder = Distance2FromCylinder;
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);
                DVector3d ad = DVector3d.FromXYZ(0, 0, 1);
                // Both stem diameters come from ActuatorDiameter. With 60 the stems are 7.5 wide
                // and the collar, three times that, is 22.5.
                double CylinderDiameter = ActuatorDiameter / 8;

                // endPoint keeps the origin for the point string, because startPoint is replaced
                // by new values before any of its fields is changed.
                DPoint3d endPoint = startPoint;
                // With DistanceToPlate 100 and HalfLenOfPlate 20, the first stem is 80 long, so
                // the collar, of length 40, starts at z = 80.
                double Cylinder1Length = DistanceToPlate - HalfLenOfPlate;
                SolidCylinder cylinder = new SolidCylinder(CylinderDiameter, CylinderDiameter, Cylinder1Length, 0, startPoint, ad);
                elementHolders.AddRange(cylinder.Create3DElements());

                startPoint = DPoint3d.FromXYZ(startPoint.x + ad.x * Cylinder1Length, startPoint.y + ad.y * Cylinder1Length, startPoint.z + ad.z * Cylinder1Length);
                SolidCylinder cylinder2 = new SolidCylinder(CylinderDiameter * 3, CylinderDiameter * 3, HalfLenOfPlate * 2, 0, startPoint, ad);
                elementHolders.AddRange(cylinder2.Create3DElements());

                // Thickness and length are both twice the gap between the two distances, so 30 and
                // 25 give 10. The value is positive only when Distance1FromCylinder is the larger
                // one.
                double PlateThickness = (Distance1FromCylinder - Distance2FromCylinder) * 2;
                double PlateLength = PlateThickness;

                // Only x is shifted, here by Distance2FromCylinder. z stays at the collar's start.
                startPoint = DPoint3d.FromXYZ(startPoint.x + Distance2FromCylinder, startPoint.y, startPoint.z);
                Plate plate1 = new Plate(HalfLenOfPlate * 2, PlateThickness, PlateLength, 0, startPoint, ad);
                elementHolders.AddRange(plate1.Create3DElements());

                // From here the parts run along -Y. Cylinder1Length is reused for the second stem,
                // which is DistanceToActuator less half the plate thickness and half the actuator
                // diameter, so 150, 10 and 60 give 115.
                ad = DVector3d.FromXYZ(0, -1, 0);
                Cylinder1Length = DistanceToActuator - PlateThickness * 0.5 - ActuatorDiameter * 0.5;
                // Lifts the second stem by HalfLenOfPlate, which is half the collar's 2 *
                // HalfLenOfPlate length above the collar's start.
                startPoint.z = startPoint.z + HalfLenOfPlate;
                SolidCylinder cylinder3 = new SolidCylinder(CylinderDiameter, CylinderDiameter, Cylinder1Length, 0, startPoint, ad);
                elementHolders.AddRange(cylinder3.Create3DElements());

                startPoint = DPoint3d.FromXYZ(startPoint.x + ad.x * Cylinder1Length, startPoint.y + ad.y * Cylinder1Length, startPoint.z + ad.z * Cylinder1Length);
                // Each of the three head pieces is a sixth of ActuatorDiameter long, 10 for 60.
                // startPoint moves by that amount between them, so after a stem of 115 the pieces
                // start at y = -115, -125 and -135.
                double BoxThickness = ActuatorDiameter * 0.5 / 3;
                // The first and last head pieces pass 0.8 * ActuatorDiameter and ActuatorDiameter
                // in mirrored order around the full-diameter middle solid.
                Cylindrical Cylin = new Cylindrical(ActuatorDiameter * 0.8, ActuatorDiameter, BoxThickness, 0, startPoint, ad);
                elementHolders.AddRange(Cylin.Create3DElements());

                startPoint = DPoint3d.FromXYZ(startPoint.x + ad.x * BoxThickness, startPoint.y + ad.y * BoxThickness, startPoint.z + ad.z * BoxThickness);
                SolidCylinder cylinder4 = new SolidCylinder(ActuatorDiameter, ActuatorDiameter, BoxThickness, 0, startPoint, ad);
                elementHolders.AddRange(cylinder4.Create3DElements());

                startPoint = DPoint3d.FromXYZ(startPoint.x + ad.x * BoxThickness, startPoint.y + ad.y * BoxThickness, startPoint.z + ad.z * BoxThickness);
                Cylindrical Cylin2 = new Cylindrical(ActuatorDiameter, ActuatorDiameter * 0.8, BoxThickness, 0, startPoint, ad);
                elementHolders.AddRange(Cylin2.Create3DElements());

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
            // Any exception stops the building early, and the holders made up to that point are
            // returned, which may be none.
            return elementHolders;
        }
    }
}
