/*
 * Builds an adjustable elbow support as a vertical stack of five solid cylinders. Create3DElements
 * first calls Setup, which reads TOTAL_HEIGHT and turns it and the pipe diameter into each
 * cylinder's diameter and height. It then starts a little below the origin and places cylinders E,
 * D, C, B and A upward along +Z. The inherited currentLocation and currentDir act as a moving
 * cursor, so each cylinder begins where the previous one ended. It finishes by adding a point
 * marker, reporting the support point and length, and applying levels and colours.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using OPMCommon;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class AdjustableElbow : Supports
    {
        #region private  fields
        /// <summary>
        /// Height read from the TOTAL_HEIGHT property; Setup splits it among the five cylinders so
        /// that their heights add back up to it.
        /// </summary>
        protected double TotalHeight;

        /// <summary>
        /// Each Cylinder*Diameter/Height pair sizes one solid in the stack. Only Setup assigns
        /// them, and until it succeeds they keep their earlier values, zero on a new instance.
        /// </summary>
        protected double CylinderADiameter;
        protected double CylinderAHeight;

        protected double CylinderBDiameter;
        protected double CylinderBHeight;

        protected double CylinderCDiameter;
        protected double CylinderCHeight;

        protected double CylinderDDiameter;
        protected double CylinderDHeight;

        protected double CylinderEDiameter;
        protected double CylinderEHeight;


        #endregion
        #region constructor
        /// <summary>
        /// Each instance gets its own BMApplication and an empty placement list; Create3DElements
        /// uses _app for the gathered element and the point marker.
        /// </summary>
        public AdjustableElbow()
        {
            _app = new BMApplication();
           _placementPoints = new List<PlacementPoint>();
        }
        #endregion
        #region override methods
        /// <summary>
        /// Create 3d elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> _elements = new List<ElementHolder>();
            try
            {
                // Read 
                Setup();
                _app.CreateGatheredElement();

                // Define Core Solid
                currentDir.x = currentDir.y = 0.0;
                currentDir.z = 1.0;

                currentLocation.x = currentLocation.y = currentLocation.z = 0.0;

                //get calculate the distance between the center of the solid and the intersection point with the main pipe
                double num1 = Math.Pow(pipeDiameter, 2);
                // These lines find how far below the origin the stack starts. With E's diameter
                // fixed at 0.8 times the pipe diameter d, the offset is d minus sqrt(d² −
                // (0.58d)²), about 0.185d. For d = 10, num2 = 5.8² = 33.64, num3 = sqrt(66.36) ≈
                // 8.146 and num4 ≈ 1.854.
                double num2 = Math.Pow(pipeDiameter / 2 + (( CylinderEDiameter * .5) * 0.2), 2);
                double num3 = Math.Sqrt(num1 - num2);
                double num4 = (pipeDiameter - num3);

                //get support end top point(middle of it)
                double z = num4;
                double _z = z;

                // The stack and the support point start num4 below the origin; _z keeps that
                // offset because currentLocation is advanced as the cylinders are placed.
                currentLocation.z = -z;

                SetSupportPoint(currentLocation);

                
                SolidCylinder[] cylinders = new SolidCylinder[5];

                // Cylinder E is the bottom piece. Each solid is built from the cursor along +Z, so
                // the order of these calls sets the stacking order E, D, C, B, A.
                cylinders[0] = new SolidCylinder(CylinderEDiameter, CylinderEDiameter, CylinderEHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cylinders[0].Create3DElements());

                // Moving the cursor by the height just used makes the next cylinder start on top
                // of the previous one. With a +Z direction only z changes, e.g. from −1.854 to
                // 28.146 for an E that is 30 high.
                currentLocation.x = currentLocation.x + (currentDir.x * CylinderEHeight);
                currentLocation.y = currentLocation.y + (currentDir.y * CylinderEHeight);
                currentLocation.z = currentLocation.z + (currentDir.z * CylinderEHeight);

                cylinders[1] = new SolidCylinder(CylinderDDiameter, CylinderDDiameter, CylinderDHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cylinders[1].Create3DElements());

                currentLocation.x = currentLocation.x + (currentDir.x * CylinderDHeight);
                currentLocation.y = currentLocation.y + (currentDir.y * CylinderDHeight);
                currentLocation.z = currentLocation.z + (currentDir.z * CylinderDHeight);

                cylinders[2] = new SolidCylinder(CylinderCDiameter, CylinderCDiameter, CylinderCHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cylinders[2].Create3DElements());

                currentLocation.x = currentLocation.x + (currentDir.x * CylinderCHeight);
                currentLocation.y = currentLocation.y + (currentDir.y * CylinderCHeight);
                currentLocation.z = currentLocation.z + (currentDir.z * CylinderCHeight);

                cylinders[3] = new SolidCylinder(CylinderBDiameter, CylinderBDiameter, CylinderBHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cylinders[3].Create3DElements());

                currentLocation.x = currentLocation.x + (currentDir.x * CylinderBHeight);
                currentLocation.y = currentLocation.y + (currentDir.y * CylinderBHeight);
                currentLocation.z = currentLocation.z + (currentDir.z * CylinderBHeight);

                // A is the top piece, ending TotalHeight above the start point.
                cylinders[4] = new SolidCylinder(CylinderADiameter, CylinderADiameter, CylinderAHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cylinders[4].Create3DElements());




                // The marker goes back to the start point at −num4, since by now the cursor sits
                // at the top of the stack.
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, -_z);
                ElementHolder ph = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1.0, 0.0, 0.0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                _elements.Add(ph);

                //set support length
                supportLength = CylinderEHeight + CylinderDHeight + CylinderCHeight + CylinderBHeight + CylinderAHeight;
                // The support length is the sum of the five heights, which equals TotalHeight
                // because Setup makes E the remainder.
                SetSupportLength(supportLength);
                //set levels and colors
                SetTypeAndSymbology(ref _elements);

            }
            catch (Exception eX)
            {                
            }

            // Any exception in the block above is caught, and the elements added before it are
            // still returned.
            return _elements;
            
        }
        /// <summary>
        /// Fills the cylinder fields from TOTAL_HEIGHT and the pipe diameter. It does nothing when
        /// SetPipeDiameter returns false, and any exception while reading the property is caught
        /// here.
        /// </summary>
        public override void Setup()
        {
            string instanceVariable = "";

            try
            {
                // // Retrieves the pipe diameter
                if (SetPipeDiameter())
                {
                    #region read user input
                    instanceVariable = "TOTAL_HEIGHT";
                    TotalHeight = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;


                    #endregion
                    #region set up properties
                    // Diameters are fixed multiples of the pipe diameter and heights are fixed
                    // fractions of TotalHeight. For pipe 10 and height 100, A is 18 wide by 25
                    // high, B 8 by 20, C 4 by 15 and D 12 by 10.
                    CylinderADiameter = 1.8 * pipeDiameter;
                    CylinderAHeight = TotalHeight * .25;

                    CylinderBDiameter = 0.8 * pipeDiameter;
                    CylinderBHeight = TotalHeight * .20; 

                    CylinderCDiameter = 0.4 * pipeDiameter;
                    CylinderCHeight=TotalHeight * .15;

                    CylinderDDiameter = 1.2 * pipeDiameter;
                    CylinderDHeight = TotalHeight * .10;


                    CylinderEDiameter = 0.8 * pipeDiameter;
                    // E takes what is left, 30% of TotalHeight (30 for 100), so the five heights
                    // always add up to TotalHeight.
                    CylinderEHeight = TotalHeight - (CylinderAHeight + CylinderBHeight + CylinderCHeight + CylinderDHeight); 
                    #endregion




                }
            }
            catch (Exception eX)
            {
            }
        }
        #endregion
    }
}
