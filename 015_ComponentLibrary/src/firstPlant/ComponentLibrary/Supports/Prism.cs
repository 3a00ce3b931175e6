/*
 * Builds a prism or pyramid support from a polygon with given side lengths. The constructors
 * record the sides and mark the shape regular when every length is equal. DrawRegularPrism places
 * vertices on a circle of radius FindRadius and joins a start polygon to an end polygon with a
 * faceted surface. Create3DElements turns the result toward +Z first, then places it with
 * direction and location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.MicroStation;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class Prism: PipeSupportGeometry
    {
        public int num_sides;
        public double[] lengths;
        public double height;
        public Boolean regular;
        /// <summary>
        /// When false, every end vertex collapses to the centre point at -height, which gives a
        /// pyramid instead of a prism.
        /// </summary>
        public Boolean prismatic;

        public Prism(double length, double height, int numSides):this(length, height, numSides, true, DPoint3d.Zero)
        {
            
        }

        public Prism(double length, double height, int numSides, Boolean prismatic): this(length, height, numSides, prismatic, DPoint3d.Zero)                                                                                                     
        {

        }

        public Prism(double length, double height, int numSides, Boolean prismatic, DPoint3d location): this(length, height, numSides, prismatic, location, DVector3d.UnitX)
        {
           
        }

        /// <summary>
        /// Every side gets the same length, so regular is set directly without checking. A negative
        /// numSides makes the array allocation throw.
        /// </summary>
        public Prism(double length, double height, int numSides, Boolean prismatic, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();

            regular = true;
            this.prismatic = prismatic;
            this.height = height;
            this.num_sides = numSides;
            this.location = location;
            lengths = new double[num_sides];
            for (int i = 0; i < num_sides; i++)
            {
                lengths[i] = length;
            }
            this.direction = direction;
        }

        public Prism(double[] lengths, double height): this(lengths, height, DPoint3d.Zero)
        {

        }

        public Prism(double[] lengths, double height, DPoint3d location): this(lengths, height, location, DVector3d.UnitX)
        {

        }

        public Prism(double[] lengths, double height, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.prismatic = true;
            this.height = height;
            this.location = location;
            this.direction = direction;
            num_sides = lengths.GetLength(0);
            if (num_sides == 0)
            {
                throw new Exception("Zero length array cannot be used to initalize");
            }
            // The hashtable collects the distinct lengths. For example, {2, 2, 3} gives two keys,
            // so regular is false, while {2, 2, 2} gives one key.
            Hashtable hash = new Hashtable();
            this.lengths = new double[num_sides];
            for (int i = 0; i < num_sides; i++)
            {
                if (!hash.Contains(lengths[i]))
                {
                    hash.Add(lengths[i], lengths[i]);
                }
                this.lengths[i] = lengths[i];
            }
            if (hash.Count == 1)
            {
                regular = true;
            }
            else
            {
                regular = false;
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elems = new List<ElementHolder>();
            try
            {
            
                // Both branches call DrawRegularPrism, which reads regular itself to choose
                // between equal steps and per-side subtended angles.
                if (regular)
                {
                    elems.AddRange(DrawRegularPrism());
                }
                else
                {
                    elems.AddRange(DrawRegularPrism());
                 }
            
            }
            catch (Exception err)
            {
            }
            // The inner TranslateElement aims the shape along +Z from the origin; the outer call
            // then applies direction and location.
            return bmApp.TranslateElement(bmApp.TranslateElement(elems, DVector3d.FromXYZ(0, 0, 1), DPoint3d.Zero), direction, location);
        }

        private List<ElementHolder> DrawRegularPrism()
        {
            DPoint3d[] endVertices = new DPoint3d[num_sides], startVertices = new DPoint3d[num_sides];
            double radius = FindRadius();
            // Each vertex is turned before it is placed. For a regular hexagon, sweepAngle is PI/3
            // and the first vertex lands at PI/6 + PI/3 = PI/2.
            double sweepAngle = 2 * Math.PI / num_sides;
            Angle ASX = new Angle();
            ASX.Radians = sweepAngle / 2;
            // With i == 0, only the start vertex is set. Later steps take the sides in order after
            // the longest one: for {3, 4, 5}, the steps are for 3 and then 4, and the edge back to
            // the first vertex is the 5.
            int longest = Array.IndexOf(lengths, lengths.Max());
            for (int i = 0; i < num_sides; i++)
            {
                // unequal sides: each turns by the angle it subtends, the longest closing the polygon
                ASX.Radians += (regular || i == 0) ? sweepAngle : 2 * Math.Asin(lengths[(i + longest) % num_sides] / (2 * radius));
                if (prismatic)
                {
                    endVertices[i] = DPoint3d.FromCylindrical(radius, ASX, -height);
                }
                else
                {
                    endVertices[i] = DPoint3d.FromCylindrical(0, ASX, -height);
                }
                // The start polygon lies at z = 0 and the end polygon at z = -height.
                startVertices[i] = DPoint3d.FromCylindrical(radius, ASX, 0);
            }
            // The start and end polygons become cap shapes, while AddSurface spans the sides
            // between the two vertex rings.
            ElementHolder c1 = bmApp.CreateShapeElement(startVertices, -1);
            ElementHolder c2 = bmApp.CreateShapeElement(endVertices, -1);
            BMGatheredElement BMGE = bmApp.CreateGatheredElement();
            BMGE.AddSurface(endVertices, startVertices, BMdGraphicsType.FacetedLify, BMdComponentType.Support);
            ElementHolder d=BMGE.Create();
            List<ElementHolder> gatheredList = new List<ElementHolder>();
            gatheredList.Add(c1);
            gatheredList.Add(c2);
            gatheredList.Add(d);
            return gatheredList;
        }
        private List<ElementHolder> DrawIrregularPrism()
        { return null;  }
        #region supporting functions
        private double FindRadius()
        {
            if (regular)
            {
                // Circumradius of a regular polygon is side / (2 sin(PI/n)). For example, a square
                // with side 2 gives 2 / (2 sin 45°) ≈ 1.414.
                double angle = Math.PI / num_sides;
                return lengths[0] / (2 * Math.Sin(angle));
            }
            else
            {
                // the circle through every vertex: the angles the sides subtend at its centre make a full turn
                double longest = lengths.Max(), low = 0, high = Math.PI;
                // Bisection on h, half the angle the longest side subtends, within [0, PI]. Sixty
                // halvings narrow the interval below double precision.
                for (int i = 0; i < 60; i++)
                {
                    double half = (low + high) / 2; // half the angle the longest side subtends
                    // The longest side's term asin(sin h) is replaced by h itself, so half-angles
                    // past PI/2 still count. If the half-angles total less than PI, the sides turn
                    // less than a full circle, so h must grow.
                    if (half - Math.Asin(Math.Sin(half)) + lengths.Sum(l => Math.Asin(Math.Sin(half) * (l / longest))) < Math.PI)
                        low = half;
                    else
                        high = half;
                }
                // r = longest / (2 sin h). For {3, 4, 5}, h converges to PI/2 (asin 0.6 + asin 0.8
                // + PI/2 = PI), so r = 5/2 = 2.5.
                return longest / (2 * Math.Sin(low));
            }
        }
        #endregion
    }
}
