/*
 * Builds an adjustable support from a pad plate under the pipe and three coaxial solid cylinders
 * below it. Setup reads TOTAL_HEIGHT and sizes the pad from the pipe diameter. It then splits the
 * height left after half the pipe diameter and the pad thickness among the cylinders.
 * Create3DElements uses the inherited cursor to place the pad near the origin and stacks the top,
 * middle and base cylinders downward along −Z from below the pad. It also reports the support
 * point, a marker and the support length.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using OPMCommon;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class AdjustableSupport : Supports
    {
        #region private  fields
        /// <summary>
        /// After Setup, totalHeight is the property value minus half the pipe diameter and the pad
        /// thickness; the three cylinder heights add up to it.
        /// </summary>
        protected double totalHeight;
        protected double padLength;
        protected double padThickness;

        protected double baseDiameter;
        protected double middleDiameter;
        protected double topDiameter;

        protected double topHeight;
        protected double middleHeight;
        protected double baseHeight;

        #endregion
        #region constructor
        public AdjustableSupport()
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

                SolidCylinder[] cdr = new SolidCylinder[3];

                currentLocation.x = 0.0;
                currentLocation.y = 0.0;
                currentLocation.z = 0.0;

                // Here the support point is the origin itself, set before the cursor moves.
                SetSupportPoint(currentLocation);

                currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, -currentDirZ);

                DVector3d vDir = new DVector3d();
                vDir.x = 1.0;
                vDir.y = 0.0;
                vDir.z = 0.0;

                // The pad is started a quarter of its length back along −X, e.g. x = −4.25 for
                // pipe 10 and pad length 17.
                currentLocation.x -= (vDir.x * padLength* 0.25);
                currentLocation.y -= (vDir.y * padLength * 0.25);
                currentLocation.z -= (vDir.z * padLength * 0.25);

                PadPlate pp = new PadPlate(padLength, pipeDiameter * 0.5, padThickness, currentLocation, vDir, Math.PI);
                _elements.AddRange(pp.Create3DElements());

                // Undoing the same shift returns x to 0, so the cylinders share the origin's x and
                // y.
                currentLocation.x += (vDir.x * padLength * 0.25);
                currentLocation.y += (vDir.y * padLength * 0.25);
                currentLocation.z += (vDir.z * padLength * 0.25);

                // The first cylinder starts below half the pipe diameter plus the pad thickness,
                // at z = −(5 + 1.1) = −6.1 for pipe 10.
                currentLocation.z = -(pipeDiameter * .5 + padThickness);

                cdr[0] = new SolidCylinder(topDiameter, topDiameter, topHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[0].Create3DElements());

                // Each advance along −Z starts the next cylinder at the bottom of the previous
                // one.
                currentLocation.x += (currentDir.x * topHeight);
                currentLocation.y += (currentDir.y * topHeight);
                currentLocation.z += (currentDir.z * topHeight);

                cdr[1] = new SolidCylinder(middleDiameter, middleDiameter, middleHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[1].Create3DElements());

                currentLocation.x += (currentDir.x * middleHeight);
                currentLocation.y += (currentDir.y * middleHeight);
                currentLocation.z += (currentDir.z * middleHeight);

                cdr[2] = new SolidCylinder(baseDiameter, baseDiameter, baseHeight, 0.0, currentLocation, currentDir);
                _elements.AddRange(cdr[2].Create3DElements());

                // The marker is placed at the origin, the same point as the support point here.
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder ph = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1.0, 0.0, 0.0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                _elements.Add(ph);
                //set support length
                supportLength = (pipeDiameter * 0.5) + padThickness + topHeight + middleHeight + baseHeight;
                // Support length adds back the half diameter and the pad thickness, so it equals
                // TOTAL_HEIGHT whenever the remainder was positive: 5 + 1.1 + 93.9 = 100.
                SetSupportLength(supportLength);


                //set levels and colors
                SetTypeAndSymbology(ref _elements);

            }
            catch (Exception eX)
            {
            }
            return _elements;
        }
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
                    totalHeight = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    // Pad length and thickness scale with the pipe diameter: 17 and 1.1 for pipe
                    // 10.
                    padLength = pipeDiameter * 1.7;
                    padThickness = pipeDiameter * .11;
                    // With TOTAL_HEIGHT 100 and pipe 10, this leaves 100 − 5 − 1.1 = 93.9 for the
                    // cylinders.
                    totalHeight = totalHeight - (pipeDiameter * 0.5) - padThickness;

                    // A zero or negative remainder becomes 10, and 10 is also written back into
                    // TOTAL_HEIGHT.
                    if(totalHeight<=0)
                    {
                        totalHeight = 10;
                        _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue = totalHeight;
                    }
                    #endregion
                    #region setup dimensions
                    baseDiameter = pipeDiameter * 0.7;
                    middleDiameter = pipeDiameter * 0.8;
                    topDiameter = pipeDiameter * 0.5;

                    // Base takes 50%, middle 10% and top the remaining 40%: 93.9 gives 46.95, 9.39
                    // and 37.56.
                    baseHeight = totalHeight * 0.5;
                    middleHeight = totalHeight * 0.1;
                    topHeight = totalHeight - (baseHeight + middleHeight);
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
