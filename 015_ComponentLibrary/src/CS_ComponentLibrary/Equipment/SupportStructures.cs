using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    #region Beams
    /// <summary>
    /// This class is used to define a beam with an I shaped cross-section.The main direction 
    /// is in the same direction the element was placed and may be used to create different types of beams 
    /// in various orientations.
    /// </summary>
    public class IBeam : EquipmentGeometry
    {
        /// <summary>
        /// The beam width is along the Y axis and is used for the flanges of the beam cross-section.
        /// </summary>
        public double width;
        /// <summary>
        /// The beam depth is along the Z axis and is used for the web of the beam cross-section.
        /// </summary>
        public double depth;
        /// <summary>
        /// The flange of the beam is along the width width of the member in the x-z plane.
        /// </summary>
        public double flangeThickness;
        /// <summary>
        /// The web of the beam is along the height of the member in the x-z plane.
        /// </summary>
        public double webThickness;
        /// <summary>
        /// The length of the beam is the main dimension and is along the X axis.
        /// </summary>
        public double length;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="length"></param>
        public IBeam(double width, double depth, double length)
            : this(width, depth, length, 0.1, 0.1)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="length"></param>
        /// <param name="flangeThickness"></param>
        /// <param name="webThickness"></param>
        public IBeam(double width, double depth, double length, double flangeThickness, double webThickness)
        {
            // This constructor defaults flange and web thickness to 0.1 each, whatever the width
            // and depth.
            bmApp = new BMApplication();
            this.width = width;
            this.depth = depth;
            this.flangeThickness = flangeThickness;
            this.webThickness = webThickness;
            this.length = length;

            // This constructor places the beam at the origin, pointing along X.
            this.location.x = 0.0;
            this.location.y = 0.0;
            this.location.z = 0.0;

            this.direction.x = 1.0;
            this.direction.y = 0.0;
            this.direction.z = 0.0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="length"></param>
        /// <param name="location"></param>
        public IBeam(double width, double depth, double length, DPoint3d location)
            : this(width, depth, length, location, DVector3d.UnitX)
        {
            this.flangeThickness = 0.05 * width;
            this.webThickness = 0.05 * depth;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="length"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        public IBeam(double width, double depth, double length, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.width = width;
            this.depth = depth;
            // Flange thickness is 5% of width and web thickness 5% of depth. Width 200 and depth
            // 300 give 10 and 15.
            this.flangeThickness = 0.05 * width;
            this.webThickness = 0.05 * depth;
            this.length = length;
            this.location = location;
            this.direction = direction;
        }

        /// <summary>
        /// Create 3D geometry.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> listHolders = new List<ElementHolder>();

            try
            {
                listHolders.AddRange(DrawBeam());
            }
            catch (Exception)
            {
            }

            // The geometry first goes through TranslateElement along X at the origin, then is
            // moved by direction and location.
            return bmApp.TranslateElement(bmApp.TranslateElement(listHolders, DVector3d.FromXYZ(1.0, 0.0, 0.0), DPoint3d.Zero), direction, location);
        }

        /// <summary>
        /// Create the surface.
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> DrawBeam()
        {
            DPoint3d[] v = new DPoint3d[13];
            DPoint3d[] v1 = new DPoint3d[13];

            // define geometry
            v[0].X = this.length;
            // With width 200, depth 300, flange 10 and web 15, the outline in (Y, Z) runs
            // (-100,150), (100,150), (100,140), (7.5,140), (7.5,-140), (100,-140), (100,-150),
            // (-100,-150), (-100,-140), (-7.5,-140), (-7.5,140), (-100,140).
            v[0].Y = this.width / -2.0;
            v[0].Z = this.depth / 2.0;

            v[1] = v[0];
            v[1].y = this.width / 2.0;

            v[2] = v[1];
            v[2].z = v[1].z - this.flangeThickness;

            v[3] = v[2];
            // webThickness must stay below width for the web to fall inside the flanges.
            v[3].y = this.webThickness / 2.0;

            v[4] = v[3];
            // The web spans between the inner flange faces, so 2 * flangeThickness must stay below
            // depth.
            v[4].z = this.depth / -2.0 + this.flangeThickness;

            v[5] = v[4];
            v[5].y = this.width / 2.0;

            v[6] = v[5];
            v[6].z = this.depth / -2.0;

            v[7] = v[6];
            v[7].y = this.width / -2.0;

            v[8] = v[7];
            v[8].z = this.depth / -2.0 + this.flangeThickness;

            v[9] = v[8];
            v[9].y = this.webThickness / -2.0;

            v[10] = v[9];
            v[10].z = this.depth / 2.0 - this.flangeThickness;

            v[11] = v[10];
            v[11].y = this.width / -2.0;

            v[12] = v[0];

            // v1 is the same outline at x = 0. Its index order must match v so the surface joins
            // like points.
            v1[0] = v[0];
            v1[0].x = 0.0;

            v1[1] = v[1];
            v1[1].x = 0.0;

            v1[2] = v[2];
            v1[2].x = 0.0;

            v1[3] = v[3];
            v1[3].x = 0.0;

            v1[4] = v[4];
            v1[4].x = 0.0;

            v1[5] = v[5];
            v1[5].x = 0.0;

            v1[6] = v[6];
            v1[6].x = 0.0;

            v1[7] = v[7];
            v1[7].x = 0.0;

            v1[8] = v[8];
            v1[8].x = 0.0;

            v1[9] = v[9];
            v1[9].x = 0.0;

            v1[10] = v[10];
            v1[10].x = 0.0;

            v1[11] = v[11];
            v1[11].x = 0.0;

            v1[12] = v[12];
            v1[12].x = 0.0;

            // create gathered for beam
            BMGatheredElement gathered = bmApp.CreateGatheredElement();
            // The outlines at x = length and x = 0 bound the surface, giving a prism of the beam's
            // length along X.
            gathered.AddSurface(v, v1, BMdGraphicsType.MechanicalModeling, BMdComponentType.Pipe);
            ElementHolder holder = gathered.Create();

            // create results list
            List<ElementHolder> results = new List<ElementHolder>();
            results.Add(holder);
            return results;
        }
    }
    #endregion
}
