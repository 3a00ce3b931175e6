/*
 * Builds a cylindrical or tapered shell as one or more ElementHolders, placed directly at the
 * stored location and orientation with no later translation. The constructors only store values.
 * Create3dElements reads those values and branches on simpleShell. One path makes a cylinder plus
 * two thin end rings. The other makes a single swept surface whose ends may differ in diameter and
 * whose wall takes the shell thickness. Each call makes its own BMApplication and gathered
 * element.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// This class is used to create the silencer shell for the SilencerML2 and SilencerTwoSided classes. My be used 
    /// to create any type of cylindrical shell.
    /// </summary>
    public class CylindricalShell
    {
        private DPoint3d location;
        private DMatrix3d orientation;
        private double length;
        /// <summary>
        /// Diameter at the start of the shell; the simple path uses only this one.
        /// </summary>
        private double diameter1;
        /// <summary>
        /// Diameter at the far end, read only by the swept-surface path, so a simple shell stays a
        /// straight cylinder even when the two diameters differ.
        /// </summary>
        private double diameter2;
        private double shellThickness;
        private bool simpleShell;


        /// <summary>
        /// Constructor.
        /// </summary>
        public CylindricalShell()
        {
            // Length, diameters and thickness keep their default of zero here; only position,
            // identity orientation and the swept-surface choice are set.
            location = DPoint3d.Zero;
            orientation = DMatrix3d.Identity;
            simpleShell = false;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="orientation"></param>
        /// <param name="length"></param>
        /// <param name="diameter"></param>
        /// <param name="shellThickness"></param>
        /// <param name="simple"></param>
        public CylindricalShell(DPoint3d location, DMatrix3d orientation, double length, double diameter,
            double shellThickness, bool simple)
        {
            this.location = location;
            this.orientation = orientation;
            this.length = length;
            // Both ends get the same diameter, giving a straight shell on either path.
            this.diameter1 = diameter;
            this.diameter2 = diameter;
            this.shellThickness = shellThickness;
            this.simpleShell = simple;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="orientation"></param>
        /// <param name="length"></param>
        /// <param name="diameter1"></param>
        /// <param name="diameter2"></param>
        /// <param name="shellThickness"></param>
        /// <param name="simple"></param>
        public CylindricalShell(DPoint3d location, DMatrix3d orientation, double length, double diameter1, double diameter2,
            double shellThickness, bool simple)
        {
            this.location = location;
            this.orientation = orientation;
            this.length = length;
            this.diameter1 = diameter1;
            this.diameter2 = diameter2;
            this.shellThickness = shellThickness;
            this.simpleShell = simple;
        }

        /// <summary>
        /// Create the 3-D shell.
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> Create3dElements()
        {
            List<ElementHolder> listHolders = new List<ElementHolder>();

            BMApplication bmApp = new BMApplication();
            BMGatheredElement gathered = bmApp.CreateGatheredElement();

            if (simpleShell)
            {
                // Transforming unit X by the orientation matrix yields the matrix's first column,
                // the shell axis used by the cylinder and both rings.
                DVector3d dir = new DVector3d(1.0, 0.0, 0.0);
                orientation.MultiplyInPlace(ref dir);

                gathered.AddCylinder(diameter1, length, location, dir, false, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal);
                ElementHolder holder = gathered.Create();
                // Holders that come back null are dropped, so this path can return fewer than
                // three.
                if (null != holder)
                {
                    listHolders.Add(holder);
                }

                // A zero-length cone from diameter1 to diameter1 + 2·shellThickness is a flat ring
                // closing the wall at the start; for diameter 10 and thickness 1 it spans 10 to
                // 12.
                gathered.AddCone(diameter1, (diameter1 + 2 * shellThickness), 0, location,
                    dir, false, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal);
                holder = gathered.Create();

                if (null != holder)
                {
                    listHolders.Add(holder);
                }

                // The far ring is moved one length along the axis to close the other end; with
                // length 5 along unit X from the origin it sits at x = 5.
                DPoint3d loc = location;
                loc.x += dir.x * length;
                loc.y += dir.y * length;
                loc.z += dir.z * length;
                gathered.AddCone(diameter1, (diameter1 + 2 * shellThickness), 0, loc,
                    dir, false, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal);
                holder = gathered.Create();

                if (null != holder)
                {
                    listHolders.Add(holder);
                }
            }
            else
            {
                BMechEndData head = new BMechEndData();
                head.Width = diameter1;
                head.Depth = head.Width;
                head.Shape = BMdEndShape.Round;

                BMechEndData tail = new BMechEndData();
                tail.Width = diameter2;
                tail.Depth = tail.Width;
                tail.Shape = BMdEndShape.Round;


                gathered.Cursor.Initialize();
                gathered.Cursor.Location = location;
                // The cursor takes the full orientation, so the surface is swept along the rotated
                // axis from location.
                DMatrix3d matrix = orientation;
                gathered.Cursor.Orientation = matrix;

                // shellThickness is passed as the surface's thickness argument here, whereas the
                // simple path shows thickness only through the end rings.
                gathered.AddSurface(head, tail, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling,
                                        BMdComponentType.Normal, length, shellThickness);
                ElementHolder holder = gathered.Create();

                if (null != holder)
                {
                    listHolders.Add(holder);
                }
            }

            return listHolders;
        }
    }
}
