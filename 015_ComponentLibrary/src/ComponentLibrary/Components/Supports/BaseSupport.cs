/*
 * Builds a base support as four coaxial solid cylinders stacked downward under the pipe, then adds
 * a placement point string and records the support point, support length and symbology. Setup
 * reads the sizes from the component's EC instance, raises a total height that is too small, and
 * derives the middle diameter and the top and middle heights. Create3DElements calls Setup first
 * and then moves one current location down the -Z axis from the pipe's bottom, starting each
 * cylinder where the previous one ended. The pipe centre is the origin, so every depth is measured
 * from there.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class BaseSupport : Supports
    {
        /// <summary>
        /// Dimensions read from the instance in Setup and used by Create3DElements; they keep their
        /// previous values, zero on first use, when SetPipeDiameter fails.
        /// </summary>
        protected double baseDiameter;
        protected double baseHeight;
        protected double topDiameter;
        protected double totalHeight;
        protected double middleDiameter;
        
        /// <summary>
        /// Not read from properties: Setup makes each one half of what remains of the adjusted
        /// total height after the two base sections.
        /// </summary>
        protected double topHeight;
        protected double middleHeight;
    
        // default constructor
	    public BaseSupport ()
	    {
            // Placement points start empty for each new support.
            _app = new BMApplication ();
            _placementPoints = new List<PlacementPoint> ();
	    }

        override public System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> recompList = new List<ElementHolder>();
            try
            {
                // Setup must run before any geometry is built, because every dimension used below
                // is filled in there.
                Setup();
                _app.CreateGatheredElement();

                // Everything is built downward from the pipe's bottom point, half a pipe diameter
                // below the pipe centre.
                currentDirX = 0.0;
                currentDirY = 0.0;
                currentDirZ = -1.0;
                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                currentLocation.z = -(pipeDiameter * 0.5);

                SetSupportPoint(currentLocation);

                currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, currentDirZ);
                SolidCylinder[] cyl = new SolidCylinder[4];
                // Order is top, base, middle, base. For example, with pipeDiameter 4, topHeight 2,
                // baseHeight 1 and middleHeight 2, the cylinders start at z -2, -4, -5 and -7, and
                // the last one ends at -8.
                cyl[0] = new SolidCylinder(topDiameter, topDiameter, topHeight, 0.0, currentLocation, currentDir);
                recompList.AddRange(cyl[0].Create3DElements());
                
                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                currentLocation.z -= topHeight;
                cyl[1] = new SolidCylinder(baseDiameter, baseDiameter, baseHeight, 0.0, currentLocation, currentDir);
                recompList.AddRange(cyl[1].Create3DElements());

                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                currentLocation.z -= baseHeight;
                cyl[2] = new SolidCylinder(middleDiameter, middleDiameter, middleHeight, 0.0, currentLocation, currentDir);
                recompList.AddRange(cyl[2].Create3DElements());
                
                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                currentLocation.z -= middleHeight;
                cyl[3] = new SolidCylinder(baseDiameter, baseDiameter, baseHeight, 0.0, currentLocation, currentDir);
                recompList.AddRange(cyl[3].Create3DElements());

                // Create the point string to capture support placement
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                // The point string sits at the pipe centre with -X and +Z as its axes.
                ElementHolder eh = _app.CreatePointStringElement (currentLocation, 
                                   DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                recompList.Add(eh);

                // Equals the depth of the lowest cylinder face; with the numbers above, 2 + 2 + 2
                // + 1 + 1 = 8.
                supportLength = pipeDiameter * 0.5 + topHeight + middleHeight + baseHeight + baseHeight;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref recompList);
            }

            catch (Exception ex)
            {
            }

            return recompList;
        }

        public override void Setup()
        {
            // Holds the name of the property currently being read.
            string propertyName = "";
            try
            {
                if (SetPipeDiameter())
                {
                    // get the symbology and placement related feature definition properties
                    propertyName = "BASE_DIAMETER";
                    baseDiameter = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "BASE_HEIGHT";
                    baseHeight = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "TOP_DIAMETER";
                    topDiameter = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "TOTAL_HEIGHT";
                    totalHeight = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    // Subtracting the pipe radius turns the total into a height measured from the
                    // pipe's bottom. For example, a total of 7 with pipeDiameter 4 becomes 5.
                    totalHeight -= (pipeDiameter / 2.0);
                    
                    // The same property is fetched again so that an adjusted height can be written
                    // back to it.
                    IECPropertyValue ipv = _bmECObject.Instance.GetPropertyValue (propertyName);
                    // The two base sections alone would fill the height. For example, a total of
                    // 3.5 with pipeDiameter 4 and baseHeight 1 leaves 1.5, which is at most 2, so
                    // the height becomes 3 and a warning is shown.
                    if (totalHeight <= baseHeight * 2.0)
                    {
                        totalHeight = baseHeight * 3.0;
                        ipv.DoubleValue = totalHeight;
                        BMECApi api = BMECApi.Instance;
                        api.ShowWarningMessage(CommonLocalized.TOTAL_HEIGHT_IS_ADJUSTED_BASED_ON_BASE_HEIGHT, CommonLocalized.SPECIFIED_TOTAL_HEIGHT_IS_INVALID);
                    }
                    
                    middleDiameter = baseDiameter * 0.75;
                    // The two base sections are removed and the rest is split equally. With a
                    // height of 3 and baseHeight 1, the top and middle sections are each 0.5 high.
                    topHeight = (totalHeight - baseHeight * 2) / 2.0;
                    middleHeight = topHeight;
                }
            }

            catch (Exception ex)
            {
            }
        }

    }
}
