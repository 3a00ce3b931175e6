/*
 * Builds a ring of rectangular guide blocks spaced evenly around a pipe. Setup reads the block
 * sizes and the requested count from this component. It lowers the count to what fits around the
 * pipe's circumference at the given block width, writes the reduced count back and warns the user,
 * and falls back to 3 when the count ends up zero. Create3DElements then places each block at the
 * pipe radius plus half the block thickness, stepping the angle by a full turn divided by the
 * count. Last, it records the support length and applies symbology.
 */
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class PlatformPipeGuides : Supports
    {
        protected double GuideLength;
        protected double GuideWidth;
        protected double GuideThickness;
        /// <summary>
        /// Read as an integer from GUIDE_COUNT and possibly reduced or replaced in Setup; it sets
        /// both the array size and the angular step.
        /// </summary>
        protected int GuideCount;
        protected DPoint3d basePoint;        
        public PlatformPipeGuides()
        {
            _app = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                Setup();
                _app.CreateGatheredElement();
                DPoint3d origin = new DPoint3d();
                origin.x = origin.y = origin.z = 0.0;
                DPoint3d box_origin = new DPoint3d();
                box_origin.x = box_origin.y = box_origin.z = 0.0;
                DVector3d boxindex = new DVector3d();
                boxindex.x = 1; boxindex.y = boxindex.z = 0.0;
                double angle = 0.0;
                // With a zero count, as when SetPipeDiameter fails on a new object, the array is
                // empty and the loop below never divides by it; a negative count makes this
                // allocation throw, and the catch then returns the still-empty list.
                RectangularBlock[] rectBlock1 = new RectangularBlock[GuideCount];
                box_origin.x = box_origin.x - GuideLength * 0.5;
                box_origin.y = (0 - pipeDiameter / 2) * Math.Cos(angle);               
                box_origin.z = 0;
                // The support point is the bottom of the pipe, (-GuideLength/2, -d/2, 0), since
                // cos(0) is 1.
                SetSupportPoint(box_origin);
                for (int i = 0; i < rectBlock1.Length; i++)
                {
                    // Each block centre sits on a circle of radius (d + t)/2 in the y-z plane; for
                    // example, d 100 and t 10 give r 55, so with four guides the centres are at
                    // (y, z) = (-55, 0), (0, 55), (55, 0), (0, -55).
                    box_origin.y = -((pipeDiameter + GuideThickness) / 2) * Math.Cos(angle) + 0 * Math.Sin(angle);
                    box_origin.z = ((pipeDiameter + GuideThickness) / 2) * Math.Sin(angle) - 0 * Math.Cos(angle);

                    // The block is rotated by the current angle minus a quarter turn.
                    rectBlock1[i] = new RectangularBlock(GuideLength, GuideWidth, GuideThickness, box_origin, boxindex, boxindex, angle - Math.PI / 2);
                    graphics.AddRange(rectBlock1[i].Create3DElements());
                    angle += 2 * Math.PI / GuideCount;
                }
                origin = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(origin, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                // The length is the pipe radius plus one block thickness; d 100 and t 10 give 60.
                supportLength = (pipeDiameter / 2) + GuideThickness;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref graphics);
            }
            catch (Exception ex)
            {

            }
            return graphics;
        }

        public override void Setup()
        {
            string prop = "";
            try
            {
                if (SetPipeDiameter())
                {
                    prop = "GUIDE_HEIGHT";
                    GuideLength = _bmECObject.Instance.GetPropertyValue(prop).DoubleValue;
                    prop = "GUIDE_WIDTH";
                    GuideWidth = _bmECObject.Instance.GetPropertyValue(prop).DoubleValue;
                    prop = "GUIDE_THICKNESS";
                    GuideThickness = _bmECObject.Instance.GetPropertyValue(prop).DoubleValue;
                    prop = "GUIDE_COUNT";
                    GuideCount = _bmECObject.Instance.GetPropertyValue(prop).IntValue;
                    IECPropertyValue guideCount = _bmECObject.Instance.GetPropertyValue(prop);
                    // Pipe circumference; d 100 gives about 314.16.
                    double length = 2 * Math.PI * (pipeDiameter / 2);
                    // Example: GUIDE_WIDTH 40 allows 314.16 / 40 = 7.85, so a requested count of
                    // 10 is cut to 7, written back to GUIDE_COUNT as a double, and the user is
                    // warned.
                    if (GuideCount > length / GuideWidth)
                    {
                        GuideCount = (int)(length / GuideWidth);
                        guideCount.DoubleValue = GuideCount;

                        BMECApi bmapi = BMECApi.Instance;
                        bmapi.ShowWarningMessage(CommonLocalized.GUIDE_COUNT_IS_ADJUSTED_BASED_ON_GUIDE_WIDTH, CommonLocalized.SPECIFIED_GUIDE_COUNT_IS_BIGGER);
                    }
                    // This fallback runs after the width check, so a count of 3 is used whenever
                    // the property or the truncation above yields zero.
                    if (GuideCount == 0)
                    {
                        GuideCount = 3;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
