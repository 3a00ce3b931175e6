/*
 * Builds the plan outline of a four-way cross tray as one closed complex shape, and separately the
 * two centerlines used as the placement guide. Both methods share one frame: the main end face
 * sits at x = 0, the crossing point is at x = faceToCtrMain on y = 0, the run end is faceToCtrRun
 * further along +X, and the branches reach faceToCtrBranch up and down. Create3DElements walks the
 * perimeter clockwise from the top corner of the main end face, turning each straight span and
 * corner into a line or arc. The constructor only stores the dimensions; nothing is computed until
 * one of the two methods runs.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    ///-------------------------------------------------------------------------------
    /// <note>
    /// This class defines how to draw the Generic Cross tray segments in 3D 
    /// </note> 
    ///-------------------------------------------------------------------------------
    public class DrawTrayCrossBase:BaseGeometry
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

        protected DPoint3d endLocationStart;
        protected DPoint3d endLocationEnd;
        protected DPoint3d endLocationBranch;
        #endregion
        #region constructor

        /// <summary>
        /// Only copies the dimensions into fields; the port and end-location fields are left at
        /// their defaults here.
        /// </summary>
        public DrawTrayCrossBase(double mainWidth, double branchWidth, double depth, double faceToCtrMain, double faceToCtrRun, double faceToCtrBranch, double radius)
        {
            this.depth = depth;
            this.widthMain = mainWidth;
            this.widthBranch = branchWidth;
            this.faceToCtrMain = faceToCtrMain;
            this.faceToCtrRun = faceToCtrRun;
            this.faceToCtrBranch = faceToCtrBranch;
            this.radius = radius;
        }
        #endregion
        #region Create3DElements

        public override List<ElementHolder> Create3DElements()
        {
            // Collects the outline segments in the order they are walked, so each segment starts
            // where the previous one ended.
            List<ElementHolder> centerlineElements = new List<ElementHolder>();

            List<ElementHolder> elementHolders = new List<ElementHolder>();

            try
            {
                //all lines for the component, there are no angles here. 

                //six seperate lines/arcs per side
                //set up radius and starting position
                double tempRadius = radius;

                // Straight lengths left once half the other leg's width and the corner radius are
                // taken off; e.g. faceToCtrMain 10, widthBranch 4, radius 1 gives spanX = 10 - 2 -
                // 1 = 7.
                double spanX = faceToCtrMain - (widthBranch / 2) - tempRadius;
                double spanX2 = faceToCtrRun - (widthBranch / 2) - tempRadius;
                // With faceToCtrBranch 8 and widthMain 6 this is 8 - 3 - 1 = 4, the straight part
                // of each branch side.
                double spanY = faceToCtrBranch - (widthMain / 2) - tempRadius;
                // posX/posY act as a pen position that every segment advances; the walk starts at
                // (0, widthMain/2), the top corner of the main end face.
                double posX = 0;
                double posY = widthMain / 2;

                //side1
                DPoint3d startA1, endA1;
                ElementHolder ehA1;
                // A straight span of 1e-3 or less is not drawn and posX is not moved by it, which
                // avoids degenerate zero-length lines.
                if (spanX > 1e-3)
                {
                    startA1 = new DPoint3d(posX, posY, 0.0);
                    posX = posX + spanX;
                    endA1 = new DPoint3d(posX, posY, 0.0);
                    ehA1 = bmApp.CreateLineElement(startA1, endA1);
                    centerlineElements.Add(ehA1);
                }

                DPoint3d startA2, centerA2, endA2;
                ElementHolder ehA2;
                // Quarter arc turning from +X to +Y; its center is straight above the start point,
                // so the end lands one radius right and one radius up.
                if (radius > 1e-3)
                {
                    startA2 = new DPoint3d(posX, posY, 0);
                    centerA2 = new DPoint3d(posX, posY + radius, 0);
                    posX = posX + tempRadius;
                    posY = posY + tempRadius;
                    endA2 = new DPoint3d(posX, posY, 0);

                    ehA2 = bmApp.CreateArcElement(startA2, centerA2, endA2);
                    centerlineElements.Add(ehA2);
                }

                DPoint3d startA3, endA3;
                ElementHolder ehA3;

                if (spanY > 1e-3)
                {
                    startA3 = new DPoint3d(posX, posY, 0);
                    posY = posY + spanY;
                    endA3 = new DPoint3d(posX, posY, 0);
                    ehA3 = bmApp.CreateLineElement(startA3, endA3);
                    centerlineElements.Add(ehA3);
                }

                // The top branch end face is always drawn, widthBranch long; in the example it
                // runs from (8, 8) to (12, 8), centered on x = faceToCtrMain = 10.
                DPoint3d startA4 = new DPoint3d(posX, posY, 0);
                posX = posX + widthBranch;
                DPoint3d endA4 = new DPoint3d(posX, posY, 0.0);
                ElementHolder ehA4 = bmApp.CreateLineElement(startA4, endA4);
                centerlineElements.Add(ehA4);

                DPoint3d startA5, endA5;
                ElementHolder ehA5;
                if (spanY > 1e-3)
                {
                    startA5 = new DPoint3d(posX, posY, 0.0);
                    posY = posY - spanY;
                    endA5 = new DPoint3d(posX, posY, 0.0);
                    ehA5 = bmApp.CreateLineElement(startA5, endA5);
                    centerlineElements.Add(ehA5);
                }

                //main first corner
                DPoint3d startA6, centerA6, endA6;
                ElementHolder ehA6;
                // Turns from -Y back to +X with the center one radius to the right; in the example
                // it goes from (12, 4) to (13, 3).
                if (radius > 1e-3)
                {
                    startA6 = new DPoint3d(posX, posY, 0.0);
                    centerA6 = new DPoint3d(posX + radius, posY, 0.0);
                    posX = posX + tempRadius;
                    posY = posY - tempRadius;
                    endA6 = new DPoint3d(posX, posY, 0.0);
                    ehA6 = bmApp.CreateArcElement(startA6, centerA6, endA6);
                    centerlineElements.Add(ehA6);
                }

                //run side1
                DPoint3d startA7, endA7;
                ElementHolder ehA7;
                // Top edge of the run leg; with faceToCtrRun 10 it runs from (13, 3) to (20, 3).
                if (spanX2 > 1e-3)
                {
                    startA7 = new DPoint3d(posX, posY, 0.0);
                    posX = posX + spanX2;
                    endA7 = new DPoint3d(posX, posY, 0.0);
                    ehA7 = bmApp.CreateLineElement(startA7, endA7);
                    centerlineElements.Add(ehA7);
                }

                // The run end face is always drawn, dropping widthMain from the top edge to the
                // bottom edge of the tray.
                DPoint3d startA8 = new DPoint3d(posX, posY, 0.0);
                posY = posY - widthMain;
                DPoint3d endA8 = new DPoint3d(posX, posY, 0.0);
                ElementHolder ehA8 = bmApp.CreateLineElement(startA8, endA8);
                centerlineElements.Add(ehA8);

                DPoint3d startA9, endA9;
                ElementHolder ehA9;
                //run side 2
                if (spanX2 > 1e-3)
                {
                    startA9 = new DPoint3d(posX, posY, 0.0);
                    posX = posX - spanX2;
                    endA9 = new DPoint3d(posX, posY, 0.0);
                    ehA9 = bmApp.CreateLineElement(startA9, endA9);
                    centerlineElements.Add(ehA9);
                }

                //main side 2 - corner2
                DPoint3d startA10, centerA10, endA10;
                ElementHolder ehA10;
                // Mirror of the second corner below the axis: center one radius below the start,
                // ending one radius left and down.
                if (radius > 1e-3)
                {
                    startA10 = new DPoint3d(posX, posY, 0.0);
                    centerA10 = new DPoint3d(posX, posY - radius, 0.0);
                    posX = posX - tempRadius;
                    posY = posY - tempRadius;
                    endA10 = new DPoint3d(posX, posY, 0.0);
                    ehA10 = bmApp.CreateArcElement(startA10, centerA10, endA10);
                    centerlineElements.Add(ehA10);
                }

                DPoint3d startA11, endA11;
                ElementHolder ehA11;

                if (spanY > 1e-3)
                {
                    startA11 = new DPoint3d(posX, posY, 0.0);
                    posY = posY - spanY;
                    endA11 = new DPoint3d(posX, posY, 0.0);
                    ehA11 = bmApp.CreateLineElement(startA11, endA11);
                    centerlineElements.Add(ehA11);
                }

                // The bottom branch end face, drawn right to left at y = -(faceToCtrBranch).
                DPoint3d startA12 = new DPoint3d(posX, posY, 0.0);
                posX = posX - widthBranch;
                DPoint3d endA12 = new DPoint3d(posX, posY, 0.0);
                ElementHolder ehA12 = bmApp.CreateLineElement(startA12, endA12);
                centerlineElements.Add(ehA12);

                DPoint3d startA13, endA13;
                ElementHolder ehA13;

                if (spanY > 1e-3)
                {
                    startA13 = new DPoint3d(posX, posY, 0.0);
                    posY = posY + spanY;
                    endA13 = new DPoint3d(posX, posY, 0.0);
                    ehA13 = bmApp.CreateLineElement(startA13, endA13);
                    centerlineElements.Add(ehA13);
                }

                //3rd corner main
                DPoint3d startA14, centerA14, endA14;
                ElementHolder ehA14;
                // Last corner, center one radius to the left, bringing the pen back onto the
                // bottom edge of the main leg at y = -widthMain/2.
                if (radius > 1e-3)
                {
                    startA14 = new DPoint3d(posX, posY, 0.0);
                    centerA14 = new DPoint3d(posX - radius, posY, 0.0);
                    posX = posX - tempRadius;
                    posY = posY + tempRadius;
                    endA14 = new DPoint3d(posX, posY, 0.0);
                    ehA14 = bmApp.CreateArcElement(startA14, centerA14, endA14);
                    centerlineElements.Add(ehA14);
                }

                //main side 1
                DPoint3d startA15, endA15;
                ElementHolder ehA15;
                if (spanX > 1e-3)
                {
                    startA15 = new DPoint3d(posX, posY, 0.0);
                    posX = posX - spanX;
                    endA15 = new DPoint3d(posX, posY, 0.0);
                    ehA15 = bmApp.CreateLineElement(startA15, endA15);
                    centerlineElements.Add(ehA15);
                }

                // Closes the outline with the main end face; in the example the pen returns to (0,
                // 3), matching the start point because every +X and +Y step was undone by a
                // matching -X and -Y step.
                DPoint3d startA16 = new DPoint3d(posX, posY, 0.0);
                posY = posY + widthMain;
                DPoint3d endA16 = new DPoint3d(posX, posY, 0.0);
                ElementHolder ehA16 = bmApp.CreateLineElement(startA16, endA16);
                centerlineElements.Add(ehA16);


                //create complex shape of the ropes-list
                ElementHolder complexHolder = bmApp.CreateComplexShapeElement(centerlineElements.ToArray(), 0);
                // The segments become one complex shape in list order, so the perimeter order
                // above must be kept when adding or removing segments.
                elementHolders.Add(complexHolder);


            }
            catch (Exception)
            {
            }

            // Any exception is caught and ignored, so the caller gets an empty list if the shape
            // was not created.
            return elementHolders;
        }
        #endregion //Create3DElements
        #region CreateCenterLineElements
        /// <summary>
        /// Draws the placement centerlines in the same frame as the outline: one line along the
        /// main and run, one across both branches.
        /// </summary>
        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            try
            {
                //centerlines for this component (ie: where the hovering point is when placing the component
                DPoint3d point1 = new DPoint3d(0, 0, 0);
                // point2 is the crossing point; point3 is the run end, point4 and point5 are the
                // two branch ends at ±faceToCtrBranch.
                DPoint3d point2 = new DPoint3d(point1.x + faceToCtrMain, point1.y, point1.z);
                DPoint3d point3 = new DPoint3d(point2.x + faceToCtrRun, point2.y, point2.z);
                DPoint3d point4 = new DPoint3d(point2.x, point2.y + faceToCtrBranch, point2.z);
                DPoint3d point5 = new DPoint3d(point2.x, point2.y - faceToCtrBranch, point2.z);
                ElementHolder eh1 = bmApp.CreateLineElement(point1, point3);
                if (eh1 != null)
                    elements.Add(eh1);

                ElementHolder eh2 = bmApp.CreateLineElement(point4, point5);
                if (eh2 != null)
                    elements.Add(eh2);
            }
            catch (Exception)
            {
            }

            // Runs even when the try block failed, so it may receive an empty or partly filled
            // list.
            MarkAsCenterline(elements);

            return elements;

        }
        #endregion //CreateCenterLineElements
    }
}
