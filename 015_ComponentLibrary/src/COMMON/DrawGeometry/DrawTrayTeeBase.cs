using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry{
    ///-------------------------------------------------------------------------------
    /// <note>
    /// This class defines how to draw the Generic Tee tray segments in 3D 
    /// </note> 
    ///-------------------------------------------------------------------------------
    public class DrawTrayTeeBase:BaseGeometry
    {
        #region
        protected TrayPort mainPort;
        protected TrayPort runPort;
        protected TrayPort branchPort;
        protected double widthMain;
        protected double widthBranch;
        protected double depth;
        protected double faceToCtrMain;
        protected double faceToCtrRun;
        protected double faceToCtrBranch;
        protected double radius;
        protected double angle;

        protected DPoint3d endLocationStart;
        protected DPoint3d endLocationEnd;
        protected DPoint3d endLocationBranch;
        #endregion
        #region Constructor

        /// <summary>
        /// angle is in degrees, measured from the +X axis to the branch axis. Values of 0 or 180
        /// make sinAngle and tanAngle zero and the divisions below invalid.
        /// </summary>
        public DrawTrayTeeBase(double mainWidth, double branchWidth, double depth, double faceToCtrMain, double faceToCtrRun, double faceToCtrBranch, double angle, double radius)
        {
            this.depth = depth;
            this.widthMain = mainWidth;
            this.widthBranch = branchWidth;
            this.faceToCtrMain = faceToCtrMain;
            this.faceToCtrRun = faceToCtrRun;
            this.faceToCtrBranch = faceToCtrBranch;
            this.radius = radius;
            this.angle = angle;
        }
        #endregion
        #region Create3DElements

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> centerlineElements = new List<ElementHolder>();

            List<ElementHolder> elementHolders = new List<ElementHolder>();

            try
            {
                //Lines for this component. Lines and arcs are only created when they are long enough,
                //to avoid coincident or degenerate lines

                //convert angle to radians
                double RadianAngle = Angle.DegreesToRadians(angle);
                double cosAngle = Math.Cos(RadianAngle);
                double sinAngle = Math.Sin(RadianAngle);
                double tanAngle = Math.Tan(RadianAngle);
                //Check that the radius is not bigger than possible, based on the rest of the geometry. Have to compensate so that the arc can span from on side to the other
                double minSpanLeft = faceToCtrMain - (widthBranch / (2.0 * sinAngle) - widthMain / (2.0 * tanAngle));
                double minSpanRgt = faceToCtrBranch - (widthMain / (2.0 * sinAngle) - widthBranch / (2.0 * tanAngle));
                double tempValue = (minSpanLeft < minSpanRgt) ? minSpanLeft : minSpanRgt;

                //Take temp value and calculate maximum allowed radius value
                double maxRadiusValue = tempValue / Math.Tan(RadianAngle / 2.0);
                if (radius > maxRadiusValue)
                {
                    //Max radius available, set to that.
                    radius = maxRadiusValue;
                }
                if (radius < 0)
                {
                    //Radius must not be below zero
                    radius = 0;
                }

                //calculate the radius span
                double radiusSpan = radius * Math.Tan(RadianAngle / 2);

                //The axis is located at Faces to Center. Put first vertex on axis, and define the flanges around the radius
                DPoint3d vertex1 = DPoint3d.FromXYZ(faceToCtrMain, 0, 0);

                //Main tray definition:
                double tempX = vertex1.x - faceToCtrMain;
                double tempY = vertex1.y - (widthMain / 2.0);
                DPoint3d startMainStart = DPoint3d.FromXYZ(tempX, tempY, 0);
                tempY = tempY + widthMain;
                DPoint3d startMainEnd = DPoint3d.FromXYZ(tempX, tempY, 0);
                //create line, store in list.
                ElementHolder ehStartMainLine1 = bmApp.CreateLineElement(startMainStart, startMainEnd);
                centerlineElements.Add(ehStartMainLine1);

                //Main tray left  - according to angle, the distance is shorter/longer
                double distLeft = faceToCtrMain - (widthBranch / (2.0 * sinAngle) - widthMain / (2.0 * tanAngle));
                //Do a line from where the width from the main tray ends
                distLeft = distLeft - radiusSpan;


                DPoint3d lessThan, startStart;
                ElementHolder ehStartMainLine2;
                //create line only if it is longer than 1 mm
                if (distLeft > 0.001)
                {
                    lessThan = DPoint3d.FromXYZ(tempX, tempY, 0);
                    tempX = tempX + distLeft;
                    startStart = new DPoint3d(tempX, tempY, 0.0);
                    //create line, store in list.
                    ehStartMainLine2 = bmApp.CreateLineElement(lessThan, startStart);
                    centerlineElements.Add(ehStartMainLine2);
                }

                //arc between main side and branch side, only if the radius is large enough
                ElementHolder ehMainArc;
                DPoint3d arcStart; DPoint3d arcCenter; DPoint3d arcEnd;
                DPoint3d temp;
                // The center sits one radius above the main top edge. The arc ends radiusSpan past
                // the corner along the branch direction, which at 90 degrees is (r, r) from the
                // start.
                if (radius > 0.001)
                {
                    arcStart = DPoint3d.FromXYZ(tempX, tempY, 0.0);
                    arcCenter = DPoint3d.FromXYZ(tempX, tempY + radius, 0.0);
                    tempX = tempX + (radiusSpan * (1 + cosAngle));
                    tempY = tempY + radiusSpan * sinAngle;
                    arcEnd = new DPoint3d(tempX, tempY, 0.0);
                    //create arc
                    ehMainArc = bmApp.CreateArcElement(arcStart, arcCenter, arcEnd);
                    centerlineElements.Add(ehMainArc);
                }

                //Second part - only for side towards branch (next to arc)
                double distRgt = faceToCtrBranch - (widthMain / (2.0 * sinAngle) - widthBranch / (2.0 * tanAngle)) - radiusSpan;
                ElementHolder ehStartBranchLine;
                if (distRgt > 0.001)
                {
                    temp = DPoint3d.FromXYZ(tempX, tempY, 0);
                    //Determining point of tangent, start of branch side line
                    tempX = vertex1.x + faceToCtrBranch * cosAngle - (widthBranch / 2.0 * sinAngle);
                    tempY = vertex1.y + faceToCtrBranch * sinAngle + (widthBranch / 2.0 * cosAngle);
                    //Create the line
                    DPoint3d tangent = DPoint3d.FromXYZ(tempX, tempY, 0);
                    ehStartBranchLine = bmApp.CreateLineElement(temp, tangent);
                    centerlineElements.Add(ehStartBranchLine);
                }
                //Go around on the main part of the branch side
                distLeft = distRgt;

                DPoint3d endPart = DPoint3d.FromXYZ(tempX, tempY, 0);
                // Crosses the branch end face perpendicular to the branch axis.
                tempX = tempX + widthBranch * sinAngle;
                tempY = tempY - widthBranch * cosAngle;

                DPoint3d endEnd = DPoint3d.FromXYZ(tempX, tempY, 0);
                ElementHolder ehBranchborder = bmApp.CreateLineElement(endPart, endEnd);
                centerlineElements.Add(ehBranchborder);

                //the arc between branch side and run side
                double spanLeft = distLeft;
                double maxRadius = radius;

                DPoint3d point1; DPoint3d point2;

                //Unless the angle is 90 degrees, limit the radius of the second arc by the space left towards the main width and the run end
                double supplementAngle = Angle.DegreesToRadians(180 - angle);
                // Equal only at 90 degrees. Otherwise the second arc is limited by the room
                // actually left.
                if (Math.Abs(supplementAngle - RadianAngle) > 1e-3)
                {
                    point1 = DPoint3d.FromXYZ(tempX, tempY, 0);
                    spanLeft = point1.y - (vertex1.y + widthMain / 2);
                    point2 = DPoint3d.FromXYZ(vertex1.x + faceToCtrRun, 0, 0);
                    double temp2 = point2.x - tempX;
                    //check for which of the spans is shortest
                    double Dim1 = spanLeft / (1 + cosAngle);
                    double Dim2 = temp2 / sinAngle;
                    maxRadius = (Dim1 < Dim2) ? Dim1 : Dim2;

                    if (maxRadius < 0)
                    {
                        maxRadius = 0;
                    }
                    if (maxRadius > radius)
                    {
                        maxRadius = radius;
                    }
                    //calculate the tangent on the side with the shortest distance, subtract widthMain/2 and maxRadius from this to get correct circle/arc
                    double tempTangent = widthMain / 2 + maxRadius * (1 + cosAngle) + vertex1.y;
                    // The branch edge must stop maxRadius * (1 + cos) above the main top edge.
                    // Dividing the y drop by sin gives the length along the branch direction.
                    distLeft = (tempY - tempTangent) / sinAngle;
                }
                //else: Keep distance from where we were, to where the branch side hits the Runside flat (no extra radius calculation to take into account)

                //create the line if located above the limit
                if (distLeft > 1e-3)
                {
                    DPoint3d pt1 = DPoint3d.FromXYZ(tempX, tempY, 0);//line 1
                    // Moves back down the branch edge, against the branch direction (cos, sin).
                    tempX = tempX - distLeft * cosAngle;
                    tempY = tempY - distLeft * sinAngle;
                    DPoint3d pt2 = DPoint3d.FromXYZ(tempX, tempY, 0);
                    ElementHolder tempLine = bmApp.CreateLineElement(pt1, pt2);
                    centerlineElements.Add(tempLine);
                }

                DPoint3d arcStarted;
                if (maxRadius > 1e-3)
                {
                    arcStarted = DPoint3d.FromXYZ(tempX, tempY, 0);

                    //Get the corner point first based on the angle, so that center point can be calculated.
                    DPoint3d cornerPt = DPoint3d.FromXYZ(tempX + maxRadius * sinAngle, tempY - maxRadius * cosAngle, 0);

                    tempX = tempX + maxRadius * sinAngle;
                    tempY = tempY - maxRadius * (1 + cosAngle);
                    DPoint3d endArcPt = new DPoint3d(tempX, tempY, 0.0);
                    //create the arc
                    ElementHolder ehRunArc = bmApp.CreateArcElement(arcStarted, cornerPt, endArcPt);
                    centerlineElements.Add(ehRunArc);

                }

                //run side
                double dem = tempY - (vertex1.y + widthMain / 2.0);
                if (Math.Abs(dem) > 1e-3)
                {
                    DPoint3d ending = DPoint3d.FromXYZ(tempX, tempY, 0);
                    tempY = tempY - dem;
                    DPoint3d ended = DPoint3d.FromXYZ(tempX, tempY, 0);
                    ElementHolder ehRunLine = bmApp.CreateLineElement(ending, ended);
                    centerlineElements.Add(ehRunLine);
                }
                //Go around the run side
                double distRight = (vertex1.x + faceToCtrRun) - tempX;
                if (distRight > 1e-3)
                {
                    DPoint3d p1 = DPoint3d.FromXYZ(tempX, tempY, 0);
                    // The end is set absolutely, so the outline meets the run end face exactly.
                    tempX = vertex1.x + faceToCtrRun;
                    tempY = vertex1.y + widthMain / 2.0;
                    DPoint3d p2 = DPoint3d.FromXYZ(tempX, tempY, 0);
                    ElementHolder ehRunside = bmApp.CreateLineElement(p1, p2);
                    centerlineElements.Add(ehRunside);
                }

                DPoint3d p3 = DPoint3d.FromXYZ(tempX, tempY, 0);
                tempY = vertex1.y - widthMain / 2.0;
                DPoint3d p4 = DPoint3d.FromXYZ(tempX, tempY, 0);
                ElementHolder ehLastLine = bmApp.CreateLineElement(p3, p4);
                centerlineElements.Add(ehLastLine);

                //finally back to start
                ElementHolder ehBloop2 = bmApp.CreateLineElement(p4, startMainStart);
                centerlineElements.Add(ehBloop2);

                //create complex shape of the ropes-list
                ElementHolder complexHolder = bmApp.CreateComplexShapeElement(centerlineElements.ToArray(), 0);
                elementHolders.Add(complexHolder);
            }
            catch (Exception)
            {
            }

            return elementHolders;
        }
        #endregion //Create3DElements
        #region CreateCenterLineElements
        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            try
            {
                //centerlines for this component (ie: where the hovering point is when placing the component
                DPoint3d point1 = new DPoint3d(0, 0, 0);
                DPoint3d point2 = new DPoint3d(point1.x + faceToCtrMain, point1.y, point1.z);
                DPoint3d point3 = new DPoint3d(point2.x + faceToCtrRun, point2.y, point2.z);
                //convert the angle to radians
                double angleBR = Angle.DegreesToRadians(angle);

                // Example: angle 45 and faceToCtrBranch 200 put the branch end about 141.4 right
                // of and 141.4 above point2.
                DPoint3d point4 = new DPoint3d(point2.x + faceToCtrBranch * Math.Cos(angleBR), point2.y + faceToCtrBranch * Math.Sin(angleBR), point2.z);

                ElementHolder eh1 = bmApp.CreateLineElement(point1, point3);

                if (eh1 != null)
                    elements.Add(eh1);

                ElementHolder eh2 = bmApp.CreateLineElement(point2, point4);
                if (eh2 != null)
                    elements.Add(eh2);

            }
            catch (Exception)
            {
            }

            MarkAsCenterline(elements);

            return elements;

        }
        #endregion //CreateCenterLineElements
    }
}
