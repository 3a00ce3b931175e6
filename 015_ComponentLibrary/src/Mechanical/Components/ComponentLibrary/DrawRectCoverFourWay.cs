/*
 * Builds a four-way drawn rectangular cover: an optional cross-shaped frame splits the inner
 * opening into four quarters, with horizontal bars in two diagonal quarters and vertical bars in
 * the other two. Create3DElements first fits bar thickness and counts to the whole inner opening,
 * then draws the frame through get4WayFrame when frameThickness is positive. Next it asks the
 * inherited GetRectBars for each quarter's bars and moves each set to its quarter's centre. When a
 * quarter cannot hold the requested count, the reduced count is written back to the bmECObject
 * instance so the stored property matches the drawing, and the whole result is finally translated
 * to the component's placement.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class DrawRectCoverFourWay : HvacBaseGeometry
        {
        private double              outerWidth;
        private double              outerHeight;
        private double              innerWidth;
        private double              innerHeight;
        private double              barThickness;
        private double              frameThickness;
        /// <summary>
        /// Bar counts per quarter. Create3DElements may lower them, and the lowered values are kept
        /// for later calls.
        /// </summary>
        private int                 numHorizontalBars;
        private int                 numVerticalBars;
        /// <summary>
        /// Instance whose NUMBER_OF_HORIZONTAL_BARS and NUMBER_OF_VERTICAL_BARS properties are
        /// overwritten when a quarter needs fewer bars.
        /// </summary>
        private IBMECObject         bmECObject;

        public DrawRectCoverFourWay
            (
            ref IBMECObject bmECObject,
            double          outerWidth,
            double          outerHeight,
            double          innerWidth,
            double          innerHeight,
            int             numHorizontalBars,
            int             numVerticalBars,
            double          barThickness,
            double          frameThickness
            )
            {
            this.bmECObject             = bmECObject;
            this.outerWidth             = outerWidth;
            this.outerHeight            = outerHeight;
            this.innerWidth             = innerWidth;
            this.innerHeight            = innerHeight;
            this.numHorizontalBars      = numHorizontalBars;
            this.numVerticalBars        = numVerticalBars;
            this.barThickness           = barThickness;
            this.frameThickness         = frameThickness;
            }

        public DrawRectCoverFourWay
            (
            ref IBMECObject bmECObject,
            double          outerWidth,
            double          outerHeight,
            double          innerWidth,
            double          innerHeight,
            int             numHorizontalBars,
            int             numVerticalBars,
            double          barThickness,
            double          frameThickness,
            DPoint3d        location,
            DVector3d       direction
            )
            {
            this.bmECObject             = bmECObject;
            this.outerWidth             = outerWidth;
            this.outerHeight            = outerHeight;
            this.innerWidth             = innerWidth;
            this.innerHeight            = innerHeight;
            this.numHorizontalBars      = numHorizontalBars;
            this.numVerticalBars        = numVerticalBars;
            this.barThickness           = barThickness;
            this.frameThickness         = frameThickness;
            _location                   = location;
            _direction                  = direction;
            }

        /// <summary>
        /// Outlines a plus-shaped frame in the X = 0 plane, with arms frameThickness wide, spanning
        /// width on Y and height on Z about the origin, then moves it by shift. The twelve corners
        /// are filled out of order because each is derived from an earlier one; read in index order
        /// 0 to 11, they trace the outline starting at the top arm. Example: frameThickness 0.02,
        /// width 0.4 and height 0.3 give a top arm between Y = -0.01 and 0.01 reaching Z = 0.15,
        /// and side arms reaching Y = -0.2 and 0.2.
        /// </summary>
        private ElementHolder get4WayFrame
            (
            double   width,
            double   height,
            DPoint3d shift
            )
            {

            DPoint3d[]  ptr  = new DPoint3d[12];
            DPoint3d    zero = DPoint3d.Zero;

            // The four inner corners of the cross sit half a frame thickness from the centre on
            // both Y and Z.
            ptr[11] = DPoint3d.FromXYZ (zero.x, frameThickness / 2, frameThickness / 2);
            ptr[8]  = DPoint3d.FromXYZ (zero.x, ptr[11].y, ptr[11].z - frameThickness);
            ptr[5]  = DPoint3d.FromXYZ (zero.x, ptr[8].y - frameThickness, ptr[8].z);
            ptr[2]  = DPoint3d.FromXYZ (zero.x, ptr[5].y, ptr[5].z + frameThickness);
            ptr[0]  = DPoint3d.FromXYZ (zero.x, ptr[11].y, height / 2);
            ptr[1]  = DPoint3d.FromXYZ (zero.x, ptr[0].y - frameThickness, ptr[0].z);
            ptr[3]  = DPoint3d.FromXYZ (zero.x, -width / 2, ptr[2].z);
            ptr[4]  = DPoint3d.FromXYZ (zero.x, ptr[3].y, ptr[3].z - frameThickness);
            ptr[6]  = DPoint3d.FromXYZ (zero.x, ptr[1].y, ptr[1].z - height);
            ptr[7]  = DPoint3d.FromXYZ (zero.x, ptr[0].y, ptr[0].z - height);
            ptr[9]  = DPoint3d.FromXYZ (zero.x, ptr[4].y + width, ptr[4].z);
            ptr[10] = DPoint3d.FromXYZ (zero.x, ptr[3].y + width, ptr[3].z);

            // Joins the twelve points in index order into one closed shape element.
            ElementHolder rectangle = _bmApp.CreateShapeElement(ptr, 0);

            DMatrix3d  xShift = new DMatrix3d();
            xShift.InitIdentity();
            _bmApp.TranslateElement(rectangle, xShift, shift);
            return rectangle;
            }

        public override List<ElementHolder> Create3DElements()
            //
            // Create the guts of a 4-way draw rectangular cover. A four way cover
            // has two sets of drawable bars to it. One of the directions and
            // the other orthogonal to it. The cross-shaped frame divides the
            // cover into four quarters, each of which gets its own set of bars.
            //
            {
            List<ElementHolder>     drawRectSpiralCover = new List<ElementHolder>();

            try
                {
                ElementHolder   frame = null;
                DMatrix3d       xShift = DMatrix3d.Identity;

                // If a bar is thicker than either inner dimension, the thickness falls back to 5%
                // of that dimension and the matching count to ten. The height check runs second,
                // so its thickness wins when both apply.
                if (barThickness > innerWidth)
                    {
                    barThickness = 0.05 * innerWidth;
                    numVerticalBars = 10;
                    }

                if (barThickness > innerHeight)
                    {
                    barThickness = 0.05 * innerHeight;
                    numHorizontalBars = 10;
                    }

                double temp;
                DPoint3d shift;
                // Same fit as the single-direction cover: the bars plus 0.0001 gaps must fit the
                // full inner span, otherwise the count becomes (int)((span - 0.0001) / (thickness
                // + 0.0001)).
                temp = numHorizontalBars * barThickness + (numHorizontalBars + 1) * .0001;
                if (temp > innerHeight)
                    numHorizontalBars = (int) ((innerHeight - .0001) / (barThickness + .0001));
                temp = numVerticalBars * barThickness + (numVerticalBars + 1) * .0001;
                if (temp > innerWidth)
                    numVerticalBars = (int) ((innerWidth - .0001) / (barThickness + .0001));

                double      width = 2 * innerWidth + frameThickness;
                double      height = 2 * innerHeight + frameThickness;

                // The frame is drawn only for a positive frame thickness; with zero thickness the
                // quarters meet at the centre.
                if (frameThickness > 0)
                    {
                    frame = get4WayFrame (innerWidth, innerHeight, DPoint3d.Zero);
                    drawRectSpiralCover.Add(frame);
                    }
                List<ElementHolder> rectBars = null;
                // Each quarter is half of what remains once the frame arm is removed; for example,
                // an innerWidth of 0.42 and a frameThickness of 0.02 give quarters 0.2 wide.
                width = (innerWidth - frameThickness) / 2;
                height = (innerHeight - frameThickness) / 2;
                // A second fit at quarter size. With a 0.05-high quarter and three 0.02 bars,
                // spacing is -0.01, so the count drops to (int)(0.0499 / 0.0201) = 2. Spacing then
                // becomes 0.01, later divided by 3, and the instance property is updated.
                double spacing = height - numHorizontalBars * barThickness;
                if (spacing < 0)
                    {
                    numHorizontalBars = (int) ((height - .0001) / (barThickness + .0001));
                    spacing = height - numHorizontalBars * barThickness;
                    bmECObject.Instance["NUMBER_OF_HORIZONTAL_BARS"].IntValue
                        = numHorizontalBars;
                    }
                spacing /= (numHorizontalBars + 1);
                // The same count and spacing serve both horizontal quarters because the quarters
                // are equal in size.
                rectBars = GetRectBars (width, height, numHorizontalBars, barThickness, true);

                if (rectBars != null)
                    {
                    // Moves the set to the centre of the quarter at negative Y and positive Z,
                    // offset (width + frameThickness) / 2 and (height + frameThickness) / 2 from
                    // the origin. It is then raised by one spacing plus one bar.
                    shift = DPoint3d.FromXYZ(0, -(width + frameThickness) / 2, (height + frameThickness) / 2);
                    shift.Z += spacing + barThickness;
                    _bmApp.TranslateElement(rectBars, xShift, shift);
                    drawRectSpiralCover.AddRange(rectBars);
                    }

                rectBars = GetRectBars (width, height, numHorizontalBars, barThickness, true);
                if (rectBars != null)
                    {
                    // The second horizontal set goes to the opposite quarter, at positive Y and
                    // negative Z.
                    shift = DPoint3d.FromXYZ(0, (width + frameThickness) / 2, -(height + frameThickness) / 2);
                    shift.Z += spacing + barThickness;
                    _bmApp.TranslateElement(rectBars, xShift, shift);
                    drawRectSpiralCover.AddRange(rectBars);
                    }
                // Vertical bars repeat the fit along the quarter width and write
                // NUMBER_OF_VERTICAL_BARS when the count is reduced.
                spacing = width - numVerticalBars * barThickness;
                if (spacing < 0)
                    {
                    numVerticalBars = (int) ((width - .0001) / (barThickness + .0001));
                    spacing = width - numVerticalBars * barThickness;
                    bmECObject.Instance["NUMBER_OF_VERTICAL_BARS"].IntValue
                        = numVerticalBars;
                    }
                spacing /= (numVerticalBars + 1);
                rectBars = GetRectBars (width, height, numVerticalBars, barThickness);
                if (rectBars != null)
                    {
                    // The vertical sets fill the two remaining quarters, positive Y with positive
                    // Z and negative Y with negative Z, each shifted by one spacing plus one bar
                    // on Y.
                    shift = DPoint3d.FromXYZ(0, (width + frameThickness) / 2, (height + frameThickness) / 2);
                    shift.Y += spacing + barThickness;
                    _bmApp.TranslateElement(rectBars, xShift, shift);
                    drawRectSpiralCover.AddRange(rectBars);
                    }

                rectBars = GetRectBars (width, height, numVerticalBars, barThickness);
                if (rectBars != null)
                    {
                    shift = DPoint3d.FromXYZ(0, -(width + frameThickness) / 2, -(height + frameThickness) / 2);
                    shift.Y += spacing + barThickness;
                    _bmApp.TranslateElement(rectBars, xShift, shift);
                    drawRectSpiralCover.AddRange(rectBars);
                    }
                }
            catch (Exception)
                {
                }
            // Exceptions are swallowed, so whatever was gathered, frame included, is still
            // translated to the placement and returned.
            return _bmApp.TranslateElement(drawRectSpiralCover, _direction, _location);
            }   // end Create3DElements()

        /// <summary>
        /// Returns null, so no insulation geometry is made for this cover.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            // insulation is typically attached
            return null;
            }
        }   // end class DrawRectCoverFourWay
    }   // end namespace
