/*
 * Builds a horizontal tray bend in the XY plane: a main leg runs along +X from the origin, then
 * turns by the bend angle into a run leg. The constructor computes every point and trimmed
 * straight length once and stores them in shared fields. Create3DElements and
 * CreateCenterLineElements only read those fields. With a radius of 0.001 or less, the bend is
 * drawn as one mitered outline projected upward by the depth. Otherwise it is drawn as a straight
 * channel, a ChannelBendHorizontal and a second straight channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Components;
using E = Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class TrayBendHorizontal : BaseGeometry
    {
        protected double width, depth, bendAngle, radius;
        /// <summary>
        /// mainLength and runLength are measured from the corner where the two leg axes meet.
        /// mainEndPipeLength and runEndPipeLength are the straights left on each leg once the
        /// bend's tangent length is removed.
        /// </summary>
        protected double mainLength, runLength, mainEndPipeLength, runEndPipeLength;

        protected DVector3d orientation = DVector3d.FromXYZ(0, 0, 0);
        protected DVector3d mainDirection = DVector3d.FromXYZ(0, 0, 0);
        protected DVector3d runDirection = DVector3d.FromXYZ(0, 0, 0);
        protected DPoint3d mainLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        protected DPoint3d runLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        /// <summary>
        /// This is the centerline point where the arc ends and the run straight begins.
        /// </summary>
        protected DPoint3d sweepEndLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

        public TrayBendHorizontal ( double width, double depth, double angle, double radius, double mainLength, double runLength)
        {
            this.width = width;
            this.depth = depth;
            this.bendAngle = Angle.DegreesToRadians(angle);
            this.radius = radius;
            this.mainLength = mainLength;
            this.runLength = runLength;

            orientation = DVector3d.FromXYZ(0, 0, 1);

            mainLocation.Init(0, 0, 0);
            mainDirection.Init(1, 0, 0);

            // The run end lies runLength along the bent direction from the corner at (mainLength,
            // 0, 0). For 90° and lengths of 20 and 20, it is (20, 20, 0), up to rounding of the
            // cosine.
            runLocation = (DPoint3d.FromXYZ((mainLength + (runLength * Math.Cos(bendAngle))), (runLength * Math.Sin(bendAngle)), 0));
            runDirection = DVector3d.FromXYZ(Math.Cos(bendAngle), Math.Sin(bendAngle), 0);

            // T is the tangent length from the corner to where the arc meets each leg. Example:
            // radius 10 at 90° gives T = 10, so legs of 20 and 20 leave straights of 10 each and
            // sweepEndLocation becomes (20, 10, 0).
            double T = radius * Math.Tan(bendAngle / 2);
            // The clamp at zero means a radius too large for the legs yields no straight rather
            // than a negative one.
            mainEndPipeLength = Math.Max(mainLength - T, 0);
            runEndPipeLength = Math.Max(runLength - T, 0);

            // Stepping back from runLocation along runDirection by the run straight reaches the
            // end of the arc.
            sweepEndLocation.X = runLocation.X - (runDirection.X * runEndPipeLength);
            sweepEndLocation.Y = runLocation.Y - (runDirection.Y * runEndPipeLength);
            sweepEndLocation.Z = runLocation.Z - (runDirection.Z * runEndPipeLength);
        }

        /// <summary>
        /// Any exception ends drawing, and the elements added so far are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();

            try
            {
                BMGatheredElement elemGatherer = bmApp.CreateGatheredElement();

                BMechEndData cutter = new BMechEndData();

                // A radius at or below 0.001 is drawn as a sharp mitered corner instead of an arc.
                if (radius <= 0.001)
                {
                    List<DPoint3d> pointList = new List<DPoint3d>();

                    double halfWidth = width / 2;

                    DPoint3d tempPoint = DPoint3d.FromXYZ(mainLocation.x, mainLocation.y - halfWidth, mainLocation.z);
                    // T is the offset along each edge that places the miter for a half-width
                    // section.
                    double T = halfWidth * (Math.Tan(bendAngle/2));

                    // The outline is traced at z = 0: outer edge of the main leg, outer edge of
                    // the run, across the run end, then the inner edges back. Example with width
                    // 4, 90° and lengths of 10 (T = 2): (0,-2), (12,-2), (12,10), (8,10), (8,2),
                    // (0,2).
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x + mainLength + T;
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x + ((runLength + T) * Math.Cos(bendAngle));
                    tempPoint.y = tempPoint.y + ((runLength + T) * Math.Sin(bendAngle));
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x - (width * Math.Sin(bendAngle));
                    tempPoint.y = tempPoint.y + (width * Math.Cos(bendAngle));
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x - ((runLength - T) * Math.Cos(bendAngle));
                    tempPoint.y = tempPoint.y - ((runLength - T) * Math.Sin(bendAngle));
                    pointList.Add(tempPoint);
                    tempPoint.x = mainLocation.x;
                    pointList.Add(tempPoint);

                    ElementHolder elemHolder = bmApp.CreateShapeElement(pointList.ToArray(), 0);

                    DPoint3d[] facePoints = new DPoint3d[3];

                    facePoints[0] = DPoint3d.FromXYZ(mainLocation.x, mainLocation.y, mainLocation.z + (depth / 2));//Midpoint of section
                    facePoints[1] = DPoint3d.FromXYZ(runLocation.x, runLocation.y, runLocation.z + (depth / 2));//Midpoint of section
                    facePoints[2] = DPoint3d.FromXYZ(mainLocation.x + mainEndPipeLength, mainLocation.y, mainLocation.z + depth);//top

                    // The outline is projected upward by the depth along +Z. The three facePoints
                    // lie on the main end section, the run end section and the top, which are the
                    // faces this call drops.
                    elemGatherer.AddProjectedSurfaceWithFaceRemoval(elemHolder, facePoints, BMdGraphicsType.BMdGraphicsType_Exterior, BMdComponentType.BMdComponentType_Piping, depth, DVector3d.FromXYZ(0, 0, 1));

                    ElementHolder bottomOutlineShape = elemGatherer.Create();

                    if (bottomOutlineShape != null)
                        retVal.Add(bottomOutlineShape);
                }
                else
                {
                    // Channels are placed half the depth above the centerline points.
                    DPoint3d tempPoint = DPoint3d.FromXYZ(mainLocation.x, mainLocation.y, mainLocation.z + (depth / 2));

                    if (mainEndPipeLength > 0.001)
                    {
                        E.Channel temp1 = new E.Channel(width, width, depth, mainEndPipeLength, 0, tempPoint, mainDirection);
                        List<ElementHolder> temp1List = temp1.Create3DElements();
                        
                        if (temp1List != null)
                            retVal.AddRange(temp1List);

                        // Advancing to the tangent point makes the bend start exactly where the
                        // main straight ends.
                        tempPoint.x = tempPoint.x + mainEndPipeLength;
                    }

                    E.ChannelBendHorizontal temp2 = new E.ChannelBendHorizontal(radius, width, depth, Angle.FromRadians(bendAngle), DVector3d.FromXYZ(0, 0, 1), tempPoint, mainDirection, orientation);
                    List<ElementHolder> temp2List = temp2.Create3DElements();
                    
                    if (temp2List != null)
                        retVal.AddRange(temp2List);

                    if (runEndPipeLength > 0.001)
                    {
                        // The run straight starts at the arc end, raised by the same half depth.
                        tempPoint = DPoint3d.FromXYZ(sweepEndLocation.x, sweepEndLocation.y, sweepEndLocation.z + (depth / 2));

                        E.Channel temp3 = new E.Channel(width, width, depth, runEndPipeLength, 0, tempPoint, runDirection);
                        List<ElementHolder> temp3List = temp3.Create3DElements();
                        
                        if (temp3List != null)
                            retVal.AddRange(temp3List);
                    }
                }
            }
            catch (Exception e)
            {
            }

            return retVal;
        }

        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();

            try 
	        {
                // This is the tangent point where the main straight ends; it equals mainLocation
                // when there is no straight.
                DPoint3d tempPoint = DPoint3d.FromXYZ(mainLocation.x + mainEndPipeLength, mainLocation.y, mainLocation.z);

                if (mainEndPipeLength > 0.001) //Draw back line
                {
                    ElementHolder temp3 = bmApp.CreateLineElement(mainLocation, tempPoint);
                    
                    if (temp3 != null)
                        retVal.Add(temp3);
                }

                if (radius > 0.001)
                {
                    DPoint3d temp2 = tempPoint;

                    // The arc midpoint sits half the bend angle around a centre that lies radius
                    // above the tangent point. Y is set absolutely because mainLocation is the
                    // origin. Example with radius 10 at 90°: tangent (10,0,0), midpoint (17.07,
                    // 2.93, 0), end (20, 10, 0).
                    temp2.X = temp2.X + (radius * Math.Sin(bendAngle / 2));
                    temp2.Y = (radius - (radius * Math.Cos(bendAngle / 2)));

                    // The arc is built through three points: tangent start, midpoint and sweep
                    // end.
                    ElementHolder temp3 = bmApp.CreateArcElementByPoints(tempPoint, temp2, sweepEndLocation);

                    if (temp3 != null)
                        retVal.Add(temp3);
                }

                if (runEndPipeLength > 0.001)
                {
                    ElementHolder temp3 = bmApp.CreateLineElement(sweepEndLocation, runLocation);
                    
                    if (temp3 != null)
                        retVal.Add(temp3);
                }
	        }
	        catch (Exception e)
	        {
              }
            // This runs even after an exception, so it marks whatever lines were created.
            MarkAsCenterline(retVal);
            return retVal;
        }
    }
}
