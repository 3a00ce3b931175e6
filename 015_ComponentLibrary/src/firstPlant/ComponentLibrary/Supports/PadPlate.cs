/*
 * Builds a curved pad plate as a revolved surface. The constructors record size, radius, thickness
 * and sweep angle, with placement defaulting to the origin and unit Y. Create3DElements revolves a
 * section that starts at location and is offset by length along X, then places the result through
 * TranslateElement.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class PadPlate:PipeSupportGeometry
    {
        public double length;
        public double breadth;
        public double height;
        public double eccentricOffSet;
        public double radius;
        public double thickness;
        public double sweepAngle;

        /// <summary>
        /// Chains to the constructor taking (length, radius, thickness, location, direction). By
        /// argument position, breadth is stored as radius and height as thickness, and sweepAngle
        /// stays 0.
        /// </summary>
        public PadPlate(double length, double breadth, double height) : this(length, breadth, height, DPoint3d.Zero, DVector3d.UnitY) { }

        /// <summary>
        /// Chains to the length/breadth constructor, which creates bmApp and sets placement; this
        /// body then fills the remaining fields. sweepAngle stays 0 here.
        /// </summary>
        public PadPlate(double length, double breadth, double height, double eccentricOffSet, double radius, double thickness) : this(length, breadth, DPoint3d.Zero, DVector3d.UnitY) { this.height = height; this.eccentricOffSet = eccentricOffSet; this.radius = radius; this.thickness = thickness; }

        public PadPlate(double length, double radius, double thickness, DPoint3d location, DVector3d direction) {
            this.bmApp = new BMApplication();
            this.length = length;
            this.radius = radius;
            this.thickness = thickness;
            this.location = location;
            this.direction = direction;
        }

        /// <summary>
        /// The only constructor that sets sweepAngle; every other path leaves it at 0 when
        /// CreateRevolvedSurface is called.
        /// </summary>
        public PadPlate(double length, double radius, double thickness, DPoint3d location, DVector3d direction, double sweepAngle) : this(length, radius, thickness, location, direction) {
            this.sweepAngle = sweepAngle;
        }

        public PadPlate(double length, double breadth,DPoint3d location,DVector3d direction){
            this.bmApp = new BMApplication();
            this.length = length;
            this.breadth = breadth;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elems = new List<ElementHolder>();
            DPoint3d sweepCenter=new DPoint3d(); 
            sweepCenter.x = location.x;
            sweepCenter.y = location.y;
            sweepCenter.z = location.z;
            DPoint3d crossSection=new DPoint3d(); 
            crossSection.x = location.x + length;
            crossSection.y = location.y;
            crossSection.z = location.z;
            // sweepCenter equals location, and crossSection lies length units further along X.
            // sweepAngle is passed exactly as stored, with no unit conversion.
            ElementHolder c1 = bmApp.CreateRevolvedSurface(sweepCenter, crossSection, length, radius, thickness, sweepAngle);
            elems.Add(c1);
            return bmApp.TranslateElement(elems, direction, location);
        }
    }
}
