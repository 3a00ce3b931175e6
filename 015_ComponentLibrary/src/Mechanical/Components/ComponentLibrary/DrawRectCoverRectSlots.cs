/*
 * Builds a rectangular slot cover. It keeps the strip thickness and strip count small enough to
 * fit within half the inside width and height, hands them to the inherited GetRectSlots, and moves
 * the resulting elements to the component's placement. The adjusted thickness and count replace
 * the stored fields, so repeated calls keep them.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class DrawRectCoverRectSlots : HvacBaseGeometry
        {
        private double  outerWidth;
        private double  outerHeight;
        /// <summary>
        /// Holds the constructor's innerWidth argument; insideHeight likewise holds innerHeight.
        /// </summary>
        private double  insideWidth;
        private double  insideHeight;
        private double  stripThickness;
        private int     numStrips;

        public DrawRectCoverRectSlots
            (
            double  outerWidth,
            double  outerHeight,
            double  innerWidth,
            double  innerHeight,
            int     numStrips,
            double  stripThickness
            )
            {
            this.outerWidth      = outerWidth;
            this.outerHeight     = outerHeight;
            this.insideWidth     = innerWidth;
            this.insideHeight    = innerHeight;
            this.numStrips       = numStrips;
            this.stripThickness  = stripThickness;
            }   // end constructor

        /// <summary>
        /// Also sets the inherited placement that the final translation uses.
        /// </summary>
        public DrawRectCoverRectSlots
            (
            double      outerWidth,
            double      outerHeight,
            double      innerWidth,
            double      innerHeight,
            int         numStrips,
            double      stripThickness,
            DPoint3d    location,
            DVector3d   direction
            )
            {
            this.outerWidth      = outerWidth;
            this.outerHeight     = outerHeight;
            this.insideWidth     = innerWidth;
            this.insideHeight    = innerHeight;
            this.numStrips       = numStrips;
            this.stripThickness  = stripThickness;
            _location            = location;
            _direction           = direction;
            }   // end constructor

        public override List<ElementHolder> Create3DElements()
            //
            // draw the rectangular slot cover
            //
            {
            List<ElementHolder> drawRectSlotCover =
                new List<ElementHolder>();

            try
                {
                // Thickness is capped at half of each inside dimension less 0.0001, the width cap
                // first and then the height cap. An inside width of 0.1 and height of 0.06 allow
                // at most 0.0299.
                if (stripThickness > ((.5 * insideWidth) - .0001))
                    stripThickness = (.5 * insideWidth) - .0001;
                if (stripThickness > ((.5 * insideHeight) - .0001))
                    stripThickness = (.5 * insideHeight) - .0001;

                // Each strip takes its thickness plus a 0.0001 gap, and the total must fit in half
                // the span. Example: inside width 0.4, thickness 0.02 and 15 strips total 0.3015 >
                // 0.2, so the count becomes (int)(0.2 / 0.0201) = 9. An inside height of 0.3 then
                // gives 0.1809 > 0.15 and a count of 7.
                double temp = numStrips * stripThickness + numStrips * .0001;
                if (temp > .5 * insideWidth)
                    numStrips = (int) (.5 * insideWidth / (stripThickness + .0001));
                if (numStrips * stripThickness + numStrips * .0001 > .5 * insideHeight)
                    numStrips = (int) (.5 * insideHeight / (stripThickness + .0001));
                List<ElementHolder> slots = GetRectSlots (insideWidth, insideHeight,
                    numStrips, stripThickness);
                // A null result leaves the list empty, and the empty list is still translated.
                if (slots != null)
                    drawRectSlotCover.AddRange (slots);
                }
            catch (Exception)
                {
                }
            return _bmApp.TranslateElement(drawRectSlotCover, _direction, _location);
            }   // end Create3DElements()

        /// <summary>
        /// Returns null, so no insulation is made for this cover.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            // insulation is typically attached
            return null;
            }   // end CreateInsulation()

        }   // end class DrawRectCoverRectSlots
    }   // end namespace
