/*
 * Builds a U-bolt guide from a half torus with two legs, sized from the pipe diameter and this
 * component's bolt diameter and length. Setup derives the torus radii from the pipe diameter, a
 * fixed clearance constant and the bolt diameter. Create3DElements records the support point,
 * places the torus, and calls CreateLeg twice at points 2 × primaryRadius apart in y. Each leg
 * adds a solid section, a cylindrical section and an end plate to the shared list. Last, the bolt
 * length is recorded as the support length and symbology is applied to everything.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class UBoltGuide : Supports
    {
        protected double uboltLength; 
        protected double uboltDiameter;
        protected double uboltWidth;
        /// <summary>
        /// The torus centre-line radius: half the bolt's inside width plus the bolt's own radius.
        /// </summary>
        protected double primaryRadius;
        protected double secondaryRadius;
       
        public UBoltGuide()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();
        }
        /// <summary>
        /// Appends three primitives to graphics and always returns 0. The first two thirds of the
        /// height is a SolidCylinder, the last third a Cylindrical. Then comes a square plate 1.5 ×
        /// the diameter wide and height/5 thick, placed a further height/6 down and turned to +x.
        /// </summary>
        int CreateLeg(ref List<ElementHolder> graphics, double cylinderDia, double supportHeight, DPoint3d currentLocation, DVector3d currentDir)
        {
            SolidCylinder sp_solidCyl = new SolidCylinder(cylinderDia, cylinderDia, supportHeight * 2 / 3, 0.0, currentLocation, currentDir);
            graphics.AddRange(sp_solidCyl.Create3DElements());
            // Example: leg height 90 puts the second section 60 below the start, and the plate
            // goes 15 lower, at -75.
            currentLocation.z = currentLocation.z - supportHeight * 2 / 3;
            Cylindrical sp_cyl = new Cylindrical(cylinderDia, cylinderDia, supportHeight / 3, 0.0, currentLocation, currentDir);
            graphics.AddRange(sp_cyl.Create3DElements());           
            double width = cylinderDia * 1.5;
            // With a bolt diameter of 12 the plate is 18 wide, so it starts 9 back in x.
            currentLocation.x = currentLocation.x - width * 0.5;
            currentLocation.z = currentLocation.z - supportHeight / 6;
            currentDir.x = 1; currentDir.z = 0;
            Plate sp_plate = new Plate(width, width, supportHeight / 5, 0.0, currentLocation, currentDir);
            graphics.AddRange(sp_plate.Create3DElements());
            return 0;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                this.Setup();
                _app.CreateGatheredElement();
                // height, angle and rot are all zero, so the FromXYZ call below resets
                // currentLocation to the origin.
                double height = 0.0; double angle; double rot = height;
                angle = rot;
                height = rot;
                currentDirX = currentDirY = 0;
                currentDirZ = 1;
                currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, currentDirZ);
                // primaryRadius minus the bolt radius equals uboltWidth/2, so the support point
                // sits half the bolt's inside width above the origin.
                currentLocation.z = 0.0 + primaryRadius - uboltDiameter / 2;
                currentLocation.x = currentLocation.y = 0;
                SetSupportPoint(currentLocation);
                currentLocation = DPoint3d.FromXYZ(height, angle, rot);
                DVector3d u_normal = new DVector3d(), u_xVector = new DVector3d();
                u_normal.x = u_normal.z = 0;
                u_normal.y = 1;
                u_xVector.x = u_xVector.y = 0; u_xVector.z = 1;
                Angle uboltAngle = -1 * Angle.PI;

                // This moves the torus location to +primaryRadius along y; with primaryRadius 61
                // it becomes (0, 61, 0).
                currentLocation.x += u_normal.x * primaryRadius;
                currentLocation.y += u_normal.y * primaryRadius;
                currentLocation.z += u_normal.z * primaryRadius;
                // The sweep of -π makes a half torus, with +z as its x-axis and +y as its normal.
                Torus u_tor = new Torus(primaryRadius, secondaryRadius, uboltAngle, currentLocation, u_xVector, u_normal);
                graphics.AddRange(u_tor.Create3DElements());
                currentDir.z = -1;
                CreateLeg(ref graphics, uboltDiameter, uboltLength, currentLocation, currentDir);
                // The second leg goes 2 × primaryRadius back along y, to (0, -61, 0) in the
                // example.
                currentLocation.x -= u_normal.x * primaryRadius * 2;
                currentLocation.y -= u_normal.y * primaryRadius * 2;
                currentLocation.z -= u_normal.z * primaryRadius * 2;
                CreateLeg(ref graphics, uboltDiameter, uboltLength, currentLocation, currentDir);

                // Set Symbology and Category
                currentLocation = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                // Unlike the other supports, the length is just UBOLT_LENGTH, without the pipe
                // radius added.
                SetSupportLength(uboltLength);
                SetTypeAndSymbology(ref graphics);
            }
            catch (Exception ex)
            {
            }
            return graphics;
        }

        public override void Setup()
        {
            string propName = "";
            try
            {
                // The radii are only derived when a pipe diameter is available; otherwise they
                // keep their previous values.
                if (SetPipeDiameter()) 
                {
                    // UBolt diameter
                    propName = "UBOLT_DIAMETER";
                    uboltDiameter = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                    //Metal length
                    propName = "UBOLT_LENGTH";
                    uboltLength = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                   
                    uboltWidth = pipeDiameter + Constants.UBoltClearance;
                    secondaryRadius = uboltDiameter / 2;
                    // Example: if pipe diameter plus clearance is 110 and UBOLT_DIAMETER is 12,
                    // then secondaryRadius = 6 and primaryRadius = 55 + 6 = 61.
                    primaryRadius = uboltWidth / 2 + secondaryRadius;

                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
