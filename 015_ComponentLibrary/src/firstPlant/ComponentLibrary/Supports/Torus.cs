/*
 * Builds a torus or partial torus bend for a pipe support. The constructors record the bend
 * radius, the tube radius, the sweep angle in radians and an axis frame. Create3DElements adds one
 * round-section radius bend to a gathered element. It then places the bend with a rotation matrix
 * built from direction and orientation, together with location.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.MicroStation;
using Bentley.Geometry;
using BGeom = Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class Torus:PipeSupportGeometry
    {
        /// <summary>
        /// A single radius makes both radii equal, and the sweep angle is Angle.Zero through the
        /// chain.
        /// </summary>
        public Torus(double radius):this(radius, radius)
        {
            this.direction = DVector3d.FromXYZ(1, 0, 0);
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }
        public Torus(double primaryRadius, double secondaryRadius):this(primaryRadius, secondaryRadius, DPoint3d.Zero)
        {
            this.direction = DVector3d.FromXYZ(1,0,0);
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }
        public Torus(double primaryRadius, double secondaryRadius, DPoint3d location) : this(primaryRadius, secondaryRadius, BGeom.Angle.Zero, location) 
        {
            this.direction = DVector3d.FromXYZ(1,0,0);
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }
        public Torus(double primaryRadius, double secondaryRadius, Angle angle) : this(primaryRadius, secondaryRadius, angle, DPoint3d.Zero) 
        {
            this.direction = DVector3d.FromXYZ(1,0,0);
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }
        /// <summary>
        /// Passes UnitY to the constructor below. That body runs first, and this body then sets
        /// direction to +X, so every chain through here ends with direction +X.
        /// </summary>
        public Torus(double primaryRadius, double secondaryRadius, Angle angle, DPoint3d location) : this(primaryRadius,secondaryRadius,angle, location,DVector3d.UnitY) 
        {
            this.direction = DVector3d.FromXYZ(1,0,0);
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        
        }
        public Torus(double primaryRadius, double secondaryRadius, Angle angle, DPoint3d location, DVector3d direction) 
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.angle = angle.Radians;
            this.location = location;
            this.direction = direction;
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }
        /// <summary>
        /// The only constructor that takes orientation; every other constructor fixes orientation
        /// at +Z.
        /// </summary>
        public Torus(double primaryRadius, double secondaryRadius, Angle angle, DPoint3d location, DVector3d direction, DVector3d orientation)
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.angle = angle.Radians;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elems = new List<ElementHolder>();
            // Declared outside the try because the final TranslateElement call needs it.
            DMatrix3d rotMatrix = DMatrix3d.Zero;
            try
            {
                BMechEndData BMED = new BMechEndData();
                BMGatheredElement BMGE = bmApp.CreateGatheredElement();
                // Round end section whose width and depth both equal the tube diameter. For
                // example, secondaryRadius 0.5 gives 1.
                BMED.Width = secondaryRadius * 2;
                BMED.Depth = BMED.Width;
                BMED.Shape = BMdEndShape.Round;
                DPoint3d pointAtCenter = DPoint3d.FromXYZ(0, 1, 0);
                BMGE.Cursor.Initialize();
                BMGE.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
                // ydir = direction × orientation. For example, direction +X and orientation +Z
                // give -Y, so the matrix columns are +X, -Y and +Z.
                DVector3d ydir = direction.CrossProduct(ref orientation);
                rotMatrix.InitColumns(ref direction, ref ydir, ref orientation);
                // The stored radians are converted back to degrees and negated. For example, an
                // angle of PI/2 passes -90.
                BMGE.AddRadiusBend(BMED, primaryRadius, BGeom.Angle.RadiansToDegrees(-angle), pointAtCenter, default(BMdComponentType), BMdGraphicsType.FacetedLify);
                BMGE.SaveBodySet(BMGE.Cursor.Location, 0);
                elems.Add(BMGE.Create());
                BMGE = null;
            }
            catch (Exception err)
            {
 
            }
            // This placement uses the matrix built above instead of a direction vector.
            return bmApp.TranslateElement(elems, rotMatrix, location);
        }
        /// <summary>
        /// primaryRadius is the radius passed to AddRadiusBend; secondaryRadius is half the section
        /// width.
        /// </summary>
        protected double primaryRadius;
        protected double secondaryRadius;
        /// <summary>
        /// Sweep angle in radians, converted back to degrees for AddRadiusBend.
        /// </summary>
        protected double angle;
        protected DVector3d orientation;
    }
}
