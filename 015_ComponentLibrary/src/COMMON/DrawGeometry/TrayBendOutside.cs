/*
 * Builds a tray bend that turns downward in the XZ plane: the main leg runs along +X from the
 * origin, and the run leg drops toward -Z by the bend angle. The constructor precomputes the
 * trimmed straight lengths, the run end and the arc end into shared fields. Create3DElements draws
 * either a mitered profile projected across the width or straight channels around a
 * ChannelBendOutside. CreateCenterLineElements draws lines and an arc from the same fields. The
 * mitered drawing rewrites those fields, so the centerline traces the mitered shape only when
 * called after Create3DElements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Components;
using E = Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class TrayBendOutside : BaseGeometry
    {
        protected double width, depth, bendAngle, radius;
        protected double mainLength, runLength, mainEndPipeLength, runEndPipeLength;

        protected DVector3d mainOrientation = DVector3d.FromXYZ(0, 0, 0);
        protected DVector3d mainDirection = DVector3d.FromXYZ(0, 0, 0);
        protected DVector3d runDirection = DVector3d.FromXYZ(0, 0, 0);
        protected DPoint3d mainLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        protected DPoint3d runLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        protected DPoint3d sweepEndLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

        public TrayBendOutside ( double width, double depth, double angle, double radius, double mainLength, double runLength)
        {
            this.width = width;
            this.depth = depth;
            this.bendAngle = Angle.DegreesToRadians(angle);
            this.radius = radius;
            this.mainLength = mainLength;
            this.runLength = runLength;

            mainLocation.Init(0, 0, 0);
            mainDirection .Init(1, 0, 0);
            mainOrientation.Init(0, 0, 1);

            // The run end lies runLength from the corner at (mainLength, 0, 0), descending in Z by
            // sin of the bend angle.
            runLocation = (DPoint3d.FromXYZ((mainLength + (runLength * Math.Cos(bendAngle))), 0, (-runLength * Math.Sin(bendAngle))));
            runDirection = DVector3d.FromXYZ(Math.Cos(bendAngle), 0, -Math.Sin(bendAngle));
            
            // The arc's centerline radius is the given radius less half the depth. Example: radius
            // 10, depth 4 at 90° gives T = 8, so legs of 20 leave straights of 12 and the arc ends
            // at (20, 0, -8).
            double T = (this.radius - (depth / 2)) * Math.Tan(bendAngle / 2);
            // The clamp at zero means a bend too large for the legs yields no straight rather than
            // a negative one.
            mainEndPipeLength = Math.Max(this.mainLength - T, 0);
            runEndPipeLength = Math.Max(this.runLength - T, 0);

            // The arc end lies T along the descending run direction from the corner.
            sweepEndLocation = DPoint3d.FromXYZ(mainLength + ((runLength - runEndPipeLength) * Math.Cos(bendAngle)), 0, -(runLength - runEndPipeLength) * Math.Sin(bendAngle));
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();

            try
            {
                BMGatheredElement elemGatherer = bmApp.CreateGatheredElement();

                BMechEndData cutter = new BMechEndData();

                // Channels are placed half the depth above the centerline.
                DPoint3d tempPoint = new DPoint3d(mainLocation.x, mainLocation.y, mainLocation.z + (depth / 2));

                // A radius at or below 0.001 is drawn as a sharp mitered corner.
                if (radius <= 0.001)
                {
                    List<DPoint3d> pointList = new List<DPoint3d>();

                    double rise = 0, run = 0;
                    // side is how far the run's upper face is extended by the miter over the full
                    // depth.
                    double side = depth * Math.Tan(bendAngle / 2);

                    // facePoints collects points for the faces that the projection drops.
                    DPoint3d[] facePoints = new DPoint3d[4];

                    facePoints[0] = tempPoint;//Midpoint of line
                    facePoints[1] = DPoint3d.FromXYZ(mainLocation.x + mainLength / 2, mainLocation.y, mainLocation.x + depth); //top
                    
                    // The profile lies in the plane y = -width/2: bottom of the main leg, down one
                    // run face, across the run end, up the other run face, then back along the
                    // top. Example with depth 4, 90° and lengths of 10 (side 4), in (x, z): (0,0),
                    // (10,0), (10,-10), (14,-10), (14,4), (0,4).
                    tempPoint = DPoint3d.FromXYZ(mainLocation.x, mainLocation.y - width / 2, mainLocation.z);
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x + mainLength;
                    pointList.Add(tempPoint);
                    tempPoint.x = tempPoint.x + runLength * Math.Cos(bendAngle);
                    tempPoint.z = tempPoint.z - runLength * Math.Sin(bendAngle);
                    pointList.Add(tempPoint);
                    rise = depth * Math.Sin(bendAngle);
                    run = depth * Math.Cos(bendAngle);
                    facePoints[2] = DPoint3d.FromXYZ(tempPoint.x + rise/2, mainLocation.y, tempPoint.z + run/2);//Midpoint of section
                    tempPoint.x = tempPoint.x + rise;
                    tempPoint.z = tempPoint.z + run;
                    pointList.Add(tempPoint);
                    rise = -(runLength + side)* Math.Cos(bendAngle);
                    run = (runLength + side) * Math.Sin(bendAngle);
                    facePoints[3] = DPoint3d.FromXYZ(tempPoint.x + rise/2, mainLocation.y, tempPoint.z + run/2);//Midpoint of section
                    tempPoint.x = tempPoint.x + rise;
                    tempPoint.z = tempPoint.z + run;
                    pointList.Add(tempPoint);
                    tempPoint.x = mainLocation.x;
                    pointList.Add(tempPoint);

                    ElementHolder elemHolder = bmApp.CreateShapeElement(pointList.ToArray(), 0);

                    // The profile is projected across the full width along +Y.
                    elemGatherer.AddProjectedSurfaceWithFaceRemoval(elemHolder, facePoints, BMdGraphicsType.BMdGraphicsType_Exterior, BMdComponentType.BMdComponentType_Piping, width, DPoint3d.FromXYZ(0, 1, 0));

                    ElementHolder bottomOutlineShape = elemGatherer.Create();

                    if (bottomOutlineShape != null)
                        retVal.Add(bottomOutlineShape);

                    // With a zero radius, the constructor's T is still -depth/2·tan(θ/2). These
                    // resets make the centerline two straight legs meeting at (mainLength, 0, 0).
                    mainEndPipeLength = mainLength;
                    runEndPipeLength = runLength;
                    sweepEndLocation = DPoint3d.FromXYZ(mainLength, 0, 0);
                }
                else
                {
                    // The main straight is drawn only if it is longer than the 0.001 tolerance;
                    // tempPoint then advances to the tangent point.
                    if (mainEndPipeLength > 0.001)
                    {
                        E.Channel temp1 = new E.Channel(width, width, depth, mainEndPipeLength, 0, tempPoint, mainDirection);
                        List<ElementHolder> temp1List = temp1.Create3DElements();
                        
                        if (temp1List != null)
                            retVal.AddRange(temp1List);

                        tempPoint.x = tempPoint.x + mainEndPipeLength;
                    }

                    // The bend starts at tempPoint, the main tangent point.
                    E.ChannelBendOutside temp2 = new E.ChannelBendOutside(radius, width, depth, Angle.FromRadians(bendAngle), DVector3d.FromXYZ(0, 1, 0), tempPoint, mainDirection, mainOrientation);
                    List<ElementHolder> temp2List = temp2.Create3DElements();
                    
                    if (temp2List != null)
                        retVal.AddRange(temp2List);
          
                    if (runEndPipeLength > 0.001)
                    {
                        // The start point is offset from the arc end by half the depth along (sin
                        // θ, 0, cos θ), perpendicular to the run direction (cos θ, 0, -sin θ).
                        // Example with depth 4 at 90°: (20,0,-8) becomes (22,0,-8).
                        tempPoint = DPoint3d.FromXYZ(sweepEndLocation.x + (depth / 2) * Math.Sin(bendAngle), sweepEndLocation.y, sweepEndLocation.z + (depth / 2) * Math.Cos(bendAngle));
                        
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

            // If an exception occurred, the elements created before it are what is returned.
            return retVal;
        }

        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> retVal = new List<ElementHolder>();

            try 
	        {
                DPoint3d tempPoint = DPoint3d.FromXYZ(mainLocation.x + mainEndPipeLength, mainLocation.y, mainLocation.z);
                // side is the centerline arc radius, the radius less half the depth, matching T in
                // the constructor.
                double side = (radius - (depth / 2));

                if (mainEndPipeLength > 0.001) //Draw back line
                {
                    ElementHolder temp3 = bmApp.CreateLineElement(mainLocation, tempPoint);
                    
                    if (temp3 != null)
                        retVal.Add(temp3);
                }

                if (radius > 0.001)
                {
                    DPoint3d temp2 = tempPoint;

                    temp2.X = temp2.X + (side * Math.Sin(bendAngle / 2));
                    // The arc midpoint is mirrored below the tangent point because this bend turns
                    // toward -Z. Example with radius 10, depth 4 at 90°: tangent (12,0,0),
                    // midpoint (17.66, 0, -2.34), end (20, 0, -8).
                    temp2.Z = -(side - (side * Math.Cos(bendAngle / 2)));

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
            // This runs even after an exception, so it marks whatever lines were made.
            MarkAsCenterline(retVal);
            return retVal;
        }
    }
}
