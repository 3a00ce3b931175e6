/*
 * Computes a lug ring's placement points from the instance's angle, base elevation, height and
 * count, plus the length of the supplied Y axis, and adds them to the caller's dictionary under
 * four keys that Lugs reads back from its reference object.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.MicroStation.Application;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Lugs
{
#region CalculateLugsPoints
    public class CalculateLugsPoints
    {
        public CalculateLugsPoints(Dictionary<string, DPoint3d> calculatedPoints,
                                Bentley.ECObjects.Instance.IECInstance lugs,
                                DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            BMECObject.GetDoubleValue(lugs, "LENGTH");
            double lugAngle = BMECObject.GetDoubleValue(lugs, "PARAM_A"); // Lugs Positions
            // The angle is measured from +Y toward +X because x uses sine and y uses cosine; a 90
            // degree angle with radius 5 puts loc at about (5, 0).
            double lugAngleRadians = lugAngle * Math.PI / 180;
            double equipmentBaseElevation = BMECObject.GetDoubleValue(lugs, "PARAM_E"); // Equipment Base Elevation
            double lugRadius = yAxis.Magnitude;
            double lugHeight = BMECObject.GetDoubleValue(lugs, "PARAM_R");

            int lugsTotalNumber = BMECObject.GetIntValue(lugs, "PARAM_D"); // Number of lugs
            int maxNumberLugs = 36;

            DPoint3d loc = new DPoint3d();
            loc.x = lugRadius * Math.Sin(lugAngleRadians);
            loc.y = lugRadius * Math.Cos(lugAngleRadians);
            // Vertical midpoint of the lug: base elevation 100 and height 20 give z = 110.
            loc.z = equipmentBaseElevation + (lugHeight/2) ;

            DPoint3d itemDirection = new DPoint3d();
            itemDirection.x = Math.Sin(lugAngleRadians);
            itemDirection.y = Math.Cos(lugAngleRadians);
            itemDirection.z = 0;

            DPoint3d itemDirection2 = new DPoint3d();
            itemDirection2.x = 0;
            itemDirection2.y = 0;
            itemDirection2.z = 1;

            // The center sits on the Z axis at the same height as loc, so its distance to loc is
            // exactly lugRadius, which is how Lugs recovers the radius.
            DPoint3d itemCenter = new DPoint3d();
            itemCenter.x = 0;
            itemCenter.y = 0;
            itemCenter.z = loc.z;


            if ((lugsTotalNumber <= 0) | (lugsTotalNumber > maxNumberLugs))
            {
                MessageCenter.ShowErrorMessage(
                            "Number (D) must be between 1 and " + maxNumberLugs.ToString(), null, false);
                return;
            }
            else
            {
                // Dictionary.Add throws on an existing key, so the dictionary must not already
                // hold any of these four keys.
                calculatedPoints.Add("itemLocation",loc);
                calculatedPoints.Add("itemDirection",itemDirection);
                calculatedPoints.Add("itemDirection2",itemDirection2);
                calculatedPoints.Add("itemRadialCenter",itemCenter);

            }
        }
    }
    #endregion // CalculateLugsPoints

}
