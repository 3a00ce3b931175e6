/*
 * Builds the solid graphics for a trunnion support with one leg above the pipe and one below it.
 * Create3DElements first calls Setup, which copies the pipe diameter and the SUPPORT_DIAMETER and
 * SUPPORT_HEIGHT values into fields. It then places a cylinder from the pipe top along +z and
 * another from the pipe bottom along -z, adds small marker circles and a point symbol, and records
 * the support length and symbology on the inherited state. Exceptions in either method are caught
 * and ignored, so Create3DElements returns whatever elements were added before a failure.
 */
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DoublePipeTrunnion : Supports
    {
        /// <summary>
        /// Read from SUPPORT_DIAMETER in Setup. It also sizes the marker circles at one thirtieth
        /// of its value.
        /// </summary>
        protected double supportDiameter;
        protected double supportHeight;

        /// <summary>
        /// Each instance gets its own application object and an empty placement point list for the
        /// inherited code to use.
        /// </summary>
        public DoublePipeTrunnion()
            : base()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();
        }

        /// <summary>
        /// The origin is the pipe centre, and the two legs are mirrored about it along z. Setup
        /// must run first so the dimension fields hold current values.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> comp = new List<ElementHolder>();
            try
            {
                Setup(); //To setup the ECProperty Values

                _app.CreateGatheredElement();

                double x_Coord = 0, y_Coord = 0, z_Coord = 0;
                x_Coord = 0; y_Coord = 0; z_Coord = 0;

                DVector3d xAxis = DVector3d.FromXYZ(1, 0, 0);
                DVector3d yAxis = DVector3d.FromXYZ(0, 1, 0);
                DVector3d yAxisMinus = DVector3d.FromXYZ(0, -1, 0);
                DVector3d zAxisMinus = DVector3d.FromXYZ(0, 0, -1);
                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);

                currentDirX = currentDirY = currentDirZ = 0;

                //Dummy support at the Top of Pipe

                z_Coord = (pipeDiameter / 2);
                // This is the top of the pipe: with pipeDiameter 200, z is 100. This top point,
                // not the bottom one, becomes the support point.
                currentLocation = DPoint3d.FromXYZ(x_Coord, y_Coord, z_Coord);
                SetSupportPoint(currentLocation);

                SolidCylinder DSTopCylinder = new SolidCylinder(supportDiameter,
                                                                supportDiameter,
                                                                supportHeight,
                                                                0,
                                                                currentLocation,
                                                                zAxis);
                comp.AddRange(DSTopCylinder.Create3DElements());


                y_Coord = 0;
                currentLocation = DPoint3d.FromXYZ(x_Coord, y_Coord, z_Coord);
                currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, currentDirZ);

                // The radius is supportDiameter / 30, for example 2 for a support of diameter 60.
                // The circle is placed at the top point with axis -z.
                Ellipse DSTopCircle = new Ellipse(supportDiameter / 30, supportDiameter / 30, currentLocation, zAxisMinus);
                comp.AddRange(DSTopCircle.Create3DElements());

                Ellipse DSTopCircle1 = new Ellipse(supportDiameter / 30, supportDiameter / 30, currentLocation, zAxisMinus);
                comp.AddRange(DSTopCircle1.Create3DElements());

                /***************To Place the bottom dummy support********************/

                z_Coord = (pipeDiameter / 2) * -1;
                // The bottom leg starts at z = -pipeDiameter/2 (-100 for a 200 pipe) and runs
                // along -z.
                currentLocation = DPoint3d.FromXYZ(x_Coord, y_Coord, z_Coord);
                SolidCylinder DSBotCylinder = new SolidCylinder(supportDiameter,
                                                                supportDiameter,
                                                                supportHeight,
                                                                0,
                                                                currentLocation,
                                                                zAxisMinus);
                comp.AddRange(DSBotCylinder.Create3DElements());

                currentLocation = DPoint3d.FromXYZ(0, 0, 0);

                // The point symbol is placed at the pipe centre, wherever the legs are.
                ElementHolder pointSymbol = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                comp.Add(pointSymbol);


                // This counts half the pipe plus one leg height, for example 100 + 150 = 250.
                supportLength = (pipeDiameter / 2) + supportHeight;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref comp);
            }
            catch (Exception ex)
            {
            }
            return comp;
        }

        /// <summary>
        /// To setup the ECProperty values from the instance after modification
        /// </summary>
        public override void Setup()
        {
            string aKey = "";
            try
            {
                // When SetPipeDiameter returns false, both fields keep their previous values,
                // which are 0 on a fresh object.
                if (SetPipeDiameter())
                {
                    aKey = "SUPPORT_DIAMETER";
                    supportDiameter = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "SUPPORT_HEIGHT";
                    supportHeight = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
