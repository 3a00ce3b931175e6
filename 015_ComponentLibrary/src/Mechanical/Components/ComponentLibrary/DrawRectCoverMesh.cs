/*
 * Builds a crossed mesh covering of a given width and height by passing its spacings and angles to
 * the inherited GetCrossMesh, then moves the mesh to the component's location and direction. The
 * only preprocessing replaces non-positive spacings. Those replacements are stored back in the
 * fields, so later calls reuse them.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class DrawRectCoverMesh : HvacBaseGeometry
        {
        private double          width;
        private double          height;
        /// <summary>
        /// The angles are passed to GetCrossMesh unchanged; no range is checked here.
        /// </summary>
        private double          horizontalAngle;
        private double          horizontalSpacing;
        private double          verticalAngle;
        private double          verticalSpacing;

        public DrawRectCoverMesh
            (
            double      width,
            double      height,
            double      horizontalSpacing,
            double      verticalSpacing,
            double      horizontalAngle,
            double      verticalAngle
            )
            {
            this.width              = width;
            this.height             = height;
            this.horizontalSpacing  = horizontalSpacing;
            this.verticalSpacing    = verticalSpacing;
            this.horizontalAngle    = horizontalAngle;
            this.verticalAngle      = verticalAngle;
            }   // end constructor

        /// <summary>
        /// Also sets the inherited placement that the final translation uses.
        /// </summary>
        public DrawRectCoverMesh
            (
            double      width,
            double      height,
            double      horizontalSpacing,
            double      verticalSpacing,
            double      horizontalAngle,
            double      verticalAngle,
            DPoint3d    location,
            DVector3d   direction
            )
            {
            this.width              = width;
            this.height             = height;
            this.horizontalSpacing  = horizontalSpacing;
            this.verticalSpacing    = verticalSpacing;
            this.horizontalAngle    = horizontalAngle;
            this.verticalAngle      = verticalAngle;
            _location               = location;
            _direction              = direction;
            }   // end constructor

        public override List<ElementHolder> Create3DElements()
        //
        // Make a cross mesh covering. A spacing that is not positive
        // defaults to a thirtieth of the height or width.
        //
            {
            List<ElementHolder> CreatedFeatures = new List<ElementHolder>();

            try
                {
                // Horizontal spacing is taken from the height and vertical spacing from the width;
                // for example, a height of 0.6 gives a horizontal spacing of 0.02.
                if (horizontalSpacing <= 0)
                    horizontalSpacing = height / 30;
                if (verticalSpacing <= 0)
                    verticalSpacing = width / 30;
                List<ElementHolder> mesh = GetCrossMesh (width, height,
                    horizontalSpacing, verticalSpacing,
                    horizontalAngle, verticalAngle);

                // A null mesh leaves the list empty, and the empty list is still translated and
                // returned.
                if (mesh != null)
                    {
                    CreatedFeatures.AddRange (mesh);
                    }
                }
            catch(Exception)
                {
                }

            // Exceptions from GetCrossMesh are swallowed above, so a failure yields the translated
            // empty list.
            return _bmApp.TranslateElement(CreatedFeatures, _direction, _location);
            }   // end Create3DElements()

        /// <summary>
        /// Returns null, so the mesh makes no insulation geometry.
        /// </summary>
        public override List<ElementHolder> CreateInsulation (double insulationThickness)
            {
            // insulation is typically attached
            List<ElementHolder>  insulationList = null;
            return (insulationList);
            }   // end CreateInsulation()
        }   // end class DrawRectCoverMesh
    }   // end namespace
