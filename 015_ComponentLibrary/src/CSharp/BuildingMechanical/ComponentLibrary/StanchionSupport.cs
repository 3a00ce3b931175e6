/*
 * Builds a stanchion support: one solid cylinder hanging straight down from half the pipe diameter
 * below the origin, with a base plate under it. Setup reads the post diameter, the height and the
 * base plate sizes, taking half the pipe diameter off the height. Create3DElements places the
 * cylinder along −Z and the plate below its end, adds a point marker at the origin and reports the
 * support point and length. It works with local currentLocation and currentDir variables, which
 * hide the inherited fields of the same names inside that method.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using OPMCommon;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class StanchionSupport : Supports
    {
        #region private  fields

        protected double baselength;
        protected double baseWidth;
        protected double baseThickness;
        protected double supportDiameter;

        protected double supportHeight;
        protected double middleDiameter;
        protected double middleHeight;


        #endregion
        #region constructor
        public StanchionSupport()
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
                SetPipeDiameter();
                _app.CreateGatheredElement();


                // Define Core Solid
               
                double x = 0;
                double y = 0;
                double z = 0;
                // dir1 points down for the post; dir2 points along −Y for the base plate.
                DVector3d dir1 = Bentley.Geometry.DVector3d.FromXYZ(0, 0, -1);
                DVector3d dir2 = Bentley.Geometry.DVector3d.FromXYZ(0, -1, 0);
                // This local hides the inherited cursor field, so the base-class currentLocation
                // is not moved by this method.
                DPoint3d currentLocation;
                double dirX = 0.0;
                double dirY = 0.0;
                double dirZ = 0.0;

                // The post's top sits half the pipe diameter below the origin, −5 for pipe 10, and
                // that point is the support point.
                z = (pipeDiameter / 2.0) * -1;

                currentLocation = DPoint3d.FromXYZ(x, y, z);
                DVector3d currentDir = DVector3d.FromXYZ(dirX, dirY, dirZ);

                SetSupportPoint(currentLocation);

                SolidCylinder cd = new SolidCylinder(supportDiameter, supportDiameter, supportHeight, 0.0, currentLocation, dir1);
                _elements.AddRange(cd.Create3DElements());
                


                // The plate's z is the middle of its thickness below the post's end: pipe 10, post
                // 55 and thickness 4 give −(5 + 55 + 2) = −62. y moves by half the plate length,
                // 15 for length 30, and the plate is given direction −Y.
                z = ((pipeDiameter / 2.0) + supportHeight + (baseThickness / 2.0)) * -1 ;
                y += (baselength / 2.0);
                currentLocation = DPoint3d.FromXYZ(x, y, z);
            
                Plate pl = new Plate(baselength, baseWidth, baseThickness, 0.0, currentLocation, dir2);
                _elements.AddRange(pl.Create3DElements());

                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder ph = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1.0, 0.0, 0.0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                _elements.Add(ph);

                //set support length
                supportLength = supportHeight + baseThickness;
                // The length counts only the post and the plate, not the half pipe diameter: 55 +
                // 4 = 59 in the example above.
                SetSupportLength(supportLength);


                //set levels and colors
                SetTypeAndSymbology(ref _elements);

            }
            catch (Exception eX)
            {
            }
            return _elements;
        }
        /// <summary>
        /// Reads the sizes only when SetPipeDiameter succeeds; otherwise the fields keep their
        /// earlier values. Any exception is caught here.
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

                    instanceVariable = "SUPPORT_DIAMETER";
                    supportDiameter = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "TOTAL_HEIGHT";
                    supportHeight = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;
                    // Half the pipe diameter comes off the property height: TOTAL_HEIGHT 60 with
                    // pipe 10 gives a post of 55.
                    supportHeight -= (pipeDiameter/2);
                    // A zero or negative post height is replaced by the pipe diameter, which is
                    // also written back into TOTAL_HEIGHT.
                    if (supportHeight <= 0)
                    {
                        supportHeight = pipeDiameter;
                        _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue = supportHeight;
                    }
                    

                    instanceVariable = "BASE_LENGTH";
                    baselength = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "BASE_WIDTH";
                    baseWidth = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "BASE_THICKNESS";
                    baseThickness = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;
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
