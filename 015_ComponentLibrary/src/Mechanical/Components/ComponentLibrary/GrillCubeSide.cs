/*
 * Builds a side-mounted rectangular grille as one gathered element. The cursor is turned 90
 * degrees about its local direction and moved mainPortOffset along Y. A straight rectangular
 * section with the given length, offset and shell thickness is then added, followed by a
 * transition from the top to the bottom rectangle, and Create yields the element that is moved to
 * the component's placement. Unlike the end grille, the straight section is always added, whatever
 * its length.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class GrilleCubeSide : HvacBaseGeometry
        {
        private double        topWidth;
        private double        topHeight;
        /// <summary>
        /// Sets the cursor's Y position before the sections are added.
        /// </summary>
        private double        mainPortOffset;
        private double        bottomWidth;
        private double        bottomHeight;
        private double        length;
        /// <summary>
        /// Converted to a point and used as the straight section's offset.
        /// </summary>
        private DVector3d     offsetVec;
        private double        shellThickness;

        public GrilleCubeSide
            (
            double      topWidth,
            double      topHeight,
            double      mainPortOffset,
            double      bottomWidth,
            double      bottomHeight,
            double      length,
            DVector3d   offsetVec,
            DPoint3d    location,
            DVector3d   direction
            )
            {
            this.topWidth       = topWidth;
            this.topHeight      = topHeight;
            this.mainPortOffset = mainPortOffset;
            this.bottomWidth    = bottomWidth;
            this.bottomHeight   = bottomHeight;
            this.length         = length;
            this.offsetVec      = offsetVec;
            _location           = location;
            _direction          = direction;
            // Without a shell thickness argument, the thickness is zero.
            shellThickness      = 0;
            }   // end constructor

        public GrilleCubeSide
            (
            double      topWidth,
            double      topHeight,
            double      mainPortOffset,
            double      bottomWidth,
            double      bottomHeight,
            double      length,
            DVector3d   offsetVec,
            DPoint3d    location,
            DVector3d   direction,
            double      shellThickness
            )
            {
            this.topWidth       = topWidth;
            this.topHeight      = topHeight;
            this.mainPortOffset = mainPortOffset;
            this.bottomWidth    = bottomWidth;
            this.bottomHeight   = bottomHeight;
            this.length         = length;
            this.offsetVec      = offsetVec;
            _location           = location;
            _direction          = direction;
            this.shellThickness = shellThickness;
            }   // end constructor

        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> GrillList = new List<ElementHolder>();

            try
                {
                DPoint3d    zeroPoint = DPoint3d.Zero;

                BMGatheredElement RevitElementData = _bmApp.CreateGatheredElement();

                BMechEndData TopEnd    = new BMechEndData();
                BMechEndData BottomEnd = new BMechEndData();

                TopEnd.Width           = topWidth;
                TopEnd.Depth           = topHeight;
                TopEnd.Shape           = BMdEndShape.RECT;
                TopEnd.Discipline      = _discipline;

                BottomEnd.Width        = bottomWidth;
                BottomEnd.Depth        = bottomHeight;
                BottomEnd.Shape        = BMdEndShape.RECT;
                BottomEnd.Discipline   = _discipline;

                RevitElementData.Cursor.Initialize();
                // The rotation and the location are both applied to the cursor before either
                // surface is added.
                RevitElementData.Cursor.Rotate(BMdCursorDirection.Local, Angle.DegreesToRadians(90));
                RevitElementData.Cursor.Location = DPoint3d.FromXYZ (0, mainPortOffset, 0);
                // The straight section runs from the top rectangle to an identical top rectangle,
                // so its profile does not change.
                RevitElementData.AddSurface (TopEnd, TopEnd, (DPoint3d)offsetVec,
                    BMdGraphicsType.Target, BMdComponentType.Structure,
                    length, shellThickness);
                // The transition uses a zero offset between the top and bottom rectangles.
                RevitElementData.AddSurface (TopEnd, BottomEnd, DPoint3d.Zero,
                    BMdGraphicsType.Target, BMdComponentType.Structure);

                GrillList.Add(RevitElementData.Create());
                }
            catch (Exception)
                {
                }
            // Exceptions are swallowed; if Create was not reached, the empty list is translated
            // and returned.
            return _bmApp.TranslateElement(GrillList, _direction, _location);
            }   // end Create3DElements()
        }   // end class GrilleCubeSide
    }   // end namespace
