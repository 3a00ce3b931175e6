/*
 * Builds an adjustable post support as three coaxial solid cylinders hanging below the pipe.
 * Create3DElements calls Setup, which reads TOTAL_HEIGHT, BASE_DIAMETER and TOP_DIAMETER and
 * derives the section heights and the middle diameter. It then places the top, middle and base
 * sections downward along −Z, starting half the pipe diameter below the origin and moving the
 * inherited cursor by each section's height. A point marker at the origin, the support point and
 * the support length complete the output.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using OPMCommon;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class AdjustablePostSupport : Supports
    {
        #region private  fields
        /// <summary>
        /// Section sizes filled by Setup. supportHeight is the property height less half the pipe
        /// diameter, and the three section heights always sum to it.
        /// </summary>
        protected double baseDiameter;
        protected double topDiameter;
        protected double supportHeight;
        protected double middleDiameter;
        protected double topHeight;
        protected double middleHeight;
        protected double baseHeight;

        #endregion
        #region constructor
        public AdjustablePostSupport()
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
                currentDirX = 0.0;
                currentDirY = 0.0;
                currentDirZ = 1.0;

                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                // The post starts half the pipe diameter below the origin, and that point is
                // reported as the support point.
                currentLocation.z = -(pipeDiameter * .5);

                SetSupportPoint(currentLocation);

                // Only the z component is negated, so the sections grow downward; each step below
                // advances the cursor along this vector by the section's height.
                currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, -currentDirZ);

                SolidCylinder[] cdr = new SolidCylinder[3];

                //top
                cdr[0] = new SolidCylinder(topDiameter, topDiameter, topHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[0].Create3DElements());

                // Advancing by topHeight moves the start of the middle section to the bottom of
                // the top one, e.g. from z −10 to −46 for pipe 20 and TOTAL_HEIGHT 100.
                currentLocation.x += (currentDir.x * topHeight);
                currentLocation.y += (currentDir.y * topHeight);
                currentLocation.z += (currentDir.z * topHeight);

                //middle    
                cdr[1] = new SolidCylinder(middleDiameter, middleDiameter, middleHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[1].Create3DElements());

                currentLocation.x += (currentDir.x * middleHeight);
                currentLocation.y += (currentDir.y * middleHeight);
                currentLocation.z += (currentDir.z * middleHeight);

                //base
                cdr[2] = new SolidCylinder(baseDiameter, baseDiameter, baseHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[2].Create3DElements());

         

                // The marker is at the origin, not at the support point.
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder ph = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1.0, 0.0, 0.0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                _elements.Add(ph);

               
                //set support length
                supportLength = (pipeDiameter * 0.5) + topHeight + middleHeight + baseHeight;
                // Support length adds the half pipe diameter back to all three sections, so for a
                // positive height it returns the TOTAL_HEIGHT read in Setup: 10 + 90 = 100 for
                // pipe 20.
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
        /// Runs only when SetPipeDiameter succeeds; otherwise the fields keep their earlier values.
        /// Any exception is caught here.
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
                    supportHeight = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;
                    // Half the pipe diameter is taken off, so the sections fill only the space
                    // below the start point: 100 with pipe 20 leaves 90.
                    supportHeight -= (pipeDiameter * 0.5);
                    // A zero or negative remainder is replaced by 10, and that 10 is also written
                    // back into TOTAL_HEIGHT on the instance.
                    if (supportHeight <= 0)
                    {
                        supportHeight = 10;
                        _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue = supportHeight;
                    }

                    instanceVariable = "BASE_DIAMETER";
                    baseDiameter = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "TOP_DIAMETER";
                    topDiameter = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;
                    #endregion
                    #region set up fields
                    // Base takes 47.5% and middle 12.5% of supportHeight, top the rest: 90 gives
                    // 42.75, 11.25 and 36.
                    baseHeight = supportHeight * 0.475;
                    middleHeight = supportHeight * 0.125;
                    topHeight = supportHeight - (baseHeight + middleHeight);
                    // Only the middle diameter is derived, 1.1406 times the base diameter; the top
                    // and base diameters come straight from the properties.
                    middleDiameter = baseDiameter * 1.1406;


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
