/*
 * Builds the parallel bars of a rectangular drawn cover as geometry elements, running them
 * horizontally or vertically according to the barDirection string, and places the result at the
 * component's location and direction. Create3DElements first adjusts bar thickness and bar count
 * so the bars fit the inner opening. It then asks the inherited GetRectBars for the bar set,
 * shifts that set by one spacing plus one bar thickness, and translates everything through the
 * shared _bmApp. The adjusted thickness and count overwrite the stored fields, so a second call
 * starts from the adjusted values.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class DrawRectCoverBars : HvacBaseGeometry
        {
        private double          outerWidth;
        private double          outerHeight;
        private double          innerWidth;
        private double          innerHeight;
        /// <summary>
        /// Create3DElements may replace this and numBars when the requested bars do not fit, and
        /// the replaced values stay for later calls.
        /// </summary>
        private double          barThickness;
        private int             numBars;
        /// <summary>
        /// Compared with the exact string "HORIZONTAL"; any other value, including null, gives
        /// vertical bars.
        /// </summary>
        private string          barDirection;
        private double          frameThickness;

        public DrawRectCoverBars
            (
            double      outerWidth,
            double      outerHeight,
            double      innerWidth,
            double      innerHeight,
            int         numBars,
            double      barThickness,
            string      barDirection
            )
            {
            this.outerWidth         = outerWidth;
            this.outerHeight        = outerHeight;
            this.innerWidth         = innerWidth;
            this.innerHeight        = innerHeight;
            this.numBars            = numBars;
            this.barThickness       = barThickness;
            this.barDirection       = barDirection;
            }   // end constructor

        /// <summary>
        /// Same as the first constructor, but it also sets the inherited placement that the final
        /// translation uses.
        /// </summary>
        public DrawRectCoverBars
            (
            double      outerWidth,
            double      outerHeight,
            double      innerWidth,
            double      innerHeight,
            int         numBars,
            double      barThickness,
            string      barDirection,
            DPoint3d    location,
            DVector3d   direction
            )
            {
            this.outerWidth         = outerWidth;
            this.outerHeight        = outerHeight;
            this.innerWidth         = innerWidth;
            this.innerHeight        = innerHeight;
            this.numBars            = numBars;
            this.barThickness       = barThickness;
            this.barDirection       = barDirection;
            _location               = location;
            _direction              = direction;
            }   // end constructor

        public override List<ElementHolder> Create3DElements()
            //
            // Create the bars of a rectangular cover. The bars run either
            // horizontally or vertically, depending on the bar direction.
            //
            {
            List<ElementHolder> drawRectSpiralCover =
                new List<ElementHolder>();

            try
                {
                DMatrix3d           identity = DMatrix3d.Identity;

                double temp;
                DPoint3d shift = DPoint3d.Zero;
                // Horizontal bars are stacked across innerHeight. If one bar is thicker than
                // innerWidth, the thickness falls back to 5% of innerWidth with ten bars; for
                // example, an innerWidth of 0.2 gives ten bars 0.01 thick.
                if (barDirection == "HORIZONTAL")
                    {
                    if (barThickness > innerWidth)
                        {
                        barThickness = 0.05 * innerWidth;
                        numBars = 10;
                        }

                    // temp is the stack of bars plus a 0.0001 gap between and around them. If temp
                    // overflows the span, the count becomes the most bars that fit. Example:
                    // innerHeight 0.1, thickness 0.02 and 10 bars give 0.2011, so numBars =
                    // (int)(0.0999 / 0.0201) = 4.
                    temp = numBars * barThickness + (numBars + 1) * .0001;
                    if (temp > innerHeight)
                        numBars = (int) ((innerHeight - .0001) / (barThickness + .0001));
                    }
                else
                    {
                    // The vertical case mirrors the horizontal one with width and height swapped.
                    if (barThickness > innerHeight)
                        {
                        barThickness = 0.05 * innerHeight;
                        numBars = 10;
                        }

                    temp = numBars * barThickness + (numBars + 1) * .0001;
                    if (temp > innerWidth)
                        numBars = (int) ((innerWidth - .0001) / (barThickness + .0001));
                    }

                double      width   = 2 * innerWidth + frameThickness;
                double      height  = 2 * innerHeight + frameThickness;

                List<ElementHolder> rectBars = null;
                width = innerWidth - frameThickness;
                height  = innerHeight - frameThickness;
                if (barDirection == "HORIZONTAL")
                    {
                    // spacing is the free height shared evenly among numBars + 1 gaps. With a
                    // height of 0.1 and four 0.02 bars it is 0.02 / 5 = 0.004, and the set is
                    // lifted by 0.024 on Z.
                    double spacing = height - numBars * barThickness;
                    spacing /= (numBars + 1);
                    rectBars = GetRectBars (width, height, numBars, barThickness, true);
                    if (rectBars != null)
                        {
                        shift.Z += spacing + barThickness;
                        _bmApp.TranslateElement(rectBars, identity, shift);
                        drawRectSpiralCover.AddRange(rectBars);
                        }   // end if not null
                    }   // end if horizontal
                else
                    {
                    // Vertical bars are spread along the width and shifted on Y instead of Z.
                    double spacing = width - numBars * barThickness;
                    spacing /= (numBars + 1);
                    rectBars = GetRectBars (width, height, numBars, barThickness);
                    if (rectBars != null)
                        {
                        shift.Y += spacing + barThickness;
                        _bmApp.TranslateElement(rectBars, identity, shift);
                        drawRectSpiralCover.AddRange(rectBars);
                        }   // end if not null
                    }   // end else vertical
                }   // end try block
            catch (Exception)
                {
                }   // end catch block
            // Any exception above is swallowed, so whatever elements were gathered (possibly none)
            // are still moved to the placement and returned.
            return _bmApp.TranslateElement(drawRectSpiralCover, _direction, _location);
            }   // end Create3DElements()

        /// <summary>
        /// Returns null, so this cover adds no insulation geometry.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            // insulation is typically attached
            List<ElementHolder>  insulationList = null;
            return (insulationList);
            }   // end CreateInsulation()

        }   // end DrawRectCoverBars
    }   // end namespace
