/*
 * Builds a transition surface from a circle at z = 0 to a regular polygon at z = height. The two
 * rings each hold 24 points so the surface can join them point by point. The circle is sampled
 * every 15°. The polygon's vertices are found from its edge length, and its perimeter is resampled
 * into 24 evenly spaced points. The single surface then passes through TranslateElement twice,
 * first with the Z axis at the origin and then with the stored direction and location.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// A utility class for creating an Equipment Round-To-Prism with a round (circular cross-section)
    /// </summary>
    public class RoundToPrism : EquipmentGeometry
    {
        public int nSides;

        /// <summary>
        /// Edge length of the polygon end. The circumradius is derived from it.
        /// </summary>
        public double edgeLength;

        public double diameter;

        public double height;

        public RoundToPrism(double diameter, int nSides, double lengthOfSide, double height,
                            DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.diameter = diameter;
            this.height = height;
            this.nSides = nSides;
            this.edgeLength = lengthOfSide;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            // Fewer than two sides, or any size up to 0.0001, yields an empty list.
            if (nSides < 2 || edgeLength <= 0.0001 || height <= 0.0001 || diameter <= 0.0001)
            {
                return elements;
            }

            try
            {
                int nNodesOnCircular = 24 / nSides;
                Angle angle;
                angle = new Angle();
                double angleSubtended = 2.0 * Math.PI / nSides / 2;
                // Both rings start at angle π/nSides, so circle point 0 and polygon vertex 0 line
                // up.
                angle.Radians = angleSubtended;
                double annularAngle = Math.PI * 2.0 / 24.0;
                DPoint3d[] larger = new DPoint3d[24];
                for (int i = 0; i < 24; i++)
                {
                    larger[i] = DPoint3d.FromCylindrical(diameter / 2.0, angle, 0);
                    angle.Radians += annularAngle;
                }
                DPoint3d[] smaller = new DPoint3d[(nSides + 1)];
                double alpha = Math.PI / (double)nSides;
                // Circumradius of the regular polygon. With nSides = 4 and edge 2, rs = 2 / (2·sin
                // 45°) ≈ 1.414.
                double rs = edgeLength / (2.0 * Math.Sin(alpha));
                annularAngle = 2.0 * Math.PI / nSides;
                angle.Radians = angleSubtended;
                for (int i = 0; i < nSides; i++)
                {
                    smaller[i] = DPoint3d.FromCylindrical(rs, angle, height);
                    angle.Radians += annularAngle;
                }
                // Repeating the first vertex lets the last edge be interpolated like the others.
                smaller[nSides] = smaller[0];
                DPoint3d[] nodes = new DPoint3d[24];
                for (int index = 0; index < 24; index++)
                {
                    // t runs from 0 up to just under nSides, so i + 1 never passes the repeated
                    // vertex. With nSides = 4, index 3 gives t = 0.5, the midpoint of edge 0, and
                    // index 6 gives t = 1, vertex 1.
                    double t = (double)index * nSides / 24.0;
                    int i = (int)t;
                    DVector3d vect = DVector3d.FromXYZ(smaller[i + 1].x - smaller[i].x, smaller[i + 1].y - smaller[i].y, smaller[i + 1].z - smaller[i].z);
                    double factor = t - i;
                    DVector3d vect2 = vect;
                    vect2.ScaleInPlace(factor);
                    DPoint3d p = smaller[i];
                    p.AddInPlace(ref vect2);
                    nodes[index] = p;
                }
                BMGatheredElement gathered = bmApp.CreateGatheredElement();
                // The circle ring and the resampled polygon ring are joined index for index.
                gathered.AddSurface(larger, nodes, BMdGraphicsType.NormalElement, BMdComponentType.Duct);
                ElementHolder ele = gathered.Create();
                elements.Add(ele);
            }
            catch (Exception)
            {
                throw;
            }

            return bmApp.TranslateElement(bmApp.TranslateElement(elements, DVector3d.FromXYZ(0, 0, 1), DPoint3d.Zero), direction, location);
        }

    }
}
