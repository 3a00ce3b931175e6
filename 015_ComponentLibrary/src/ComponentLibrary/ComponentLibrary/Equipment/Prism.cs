/*
 * Builds a prism or pyramid over a polygon base whose vertices lie on one circle. Constructors
 * either give every side the same length or copy a length array and mark it regular when all
 * entries are equal. Create3DElements rejects a first side or height within the tolerance. It then
 * builds the vertices, both end shapes and the side surface, and passes them through
 * TranslateElement twice, first with the Z axis at the origin and then with the stored direction
 * and location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class Prism : EquipmentGeometry
    {
        /// <summary>
        /// num_sides always equals lengths.Length.
        /// </summary>
        public int num_sides;
        public double[] lengths;
        public double height;
        /// <summary>
        /// regular is true when every side length is equal. prismatic chooses a full prism (true)
        /// or a pyramid whose lower vertices collapse to the axis (false). The array constructors
        /// always set prismatic to true.
        /// </summary>
        public bool regular;
        public bool prismatic;



        public Prism(double length, double height, int numSides)
            : this(length, height, numSides, true, DPoint3d.Zero)
        {
        }

        public Prism(double length, double height, int numSides, bool prismatic)
            : this(length, height, numSides, prismatic, DPoint3d.Zero)
        {
        }

        public Prism(double length, double height, int numSides, bool prismatic, DPoint3d location)
            : this(length, height, numSides, prismatic, location, DVector3d.UnitX)
        {
        }

        /// <summary>
        /// Every one of the numSides entries gets the same length, so the shape is always regular.
        /// </summary>
        public Prism(double length, double height, int numSides, bool prismatic,
                        DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.regular = true;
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

        public Prism(double[] lengths, double height)
            : this(lengths, height, DPoint3d.Zero)
        {
        }

        public Prism(double[] lengths, double height, DPoint3d location)
            : this(lengths, height, location, DVector3d.UnitX)
        {
        }

        public Prism(double[] lengths, double height, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.prismatic = true;
            this.height = height;
            this.location = location;
            this.direction = direction;

            // An empty array is rejected at once, since later code reads lengths[0] and needs at
            // least one side.
            num_sides = lengths.GetLength(0);
            if (num_sides == 0)
            {
                throw new Exception("Zero length array cannot be used to initalize");
            }
            // The hashtable counts distinct side lengths. For example, {2, 2, 3} gives two keys
            // and so an irregular prism, while {2, 2, 2} gives one key.
            Hashtable lengthHash = new Hashtable();
            this.lengths = new double[num_sides];
            for (int i = 0; i < num_sides; i++)
            {
                if (!lengthHash.Contains(lengths[i]))
                {
                    lengthHash.Add(lengths[i], lengths[i]);
                }
                this.lengths[i] = lengths[i];
            }
            if (lengthHash.Count == 1)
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
            List<ElementHolder> elements = new List<ElementHolder>();
            if (this.lengths[0] <= Constants.ThicknessTolerance || height <= Constants.ThicknessTolerance)
            {
                return elements;
            }

            try
            {
                // Both branches draw through DrawRegularPrism, which itself handles unequal sides.
                if (regular)
                {
                    elements.AddRange(DrawRegularPrism());
                }
                else
                {
                    elements.AddRange(DrawRegularPrism());
                }
            }
            catch (Exception)
            {
                throw;
            }


            // The shape is drawn with its height along Z. The inner translation applies the Z axis
            // at the origin, and the outer one applies direction and location.
            return bmApp.TranslateElement(bmApp.TranslateElement(elements, DVector3d.FromXYZ(0, 0, 1), DPoint3d.Zero), direction, location);
        }

        /// <summary>
        /// Vertices are spaced around the circumscribed circle at radius FindRadius(). The first
        /// vertex sits half a step plus one step from the X axis. The top ring is at z = 0 and the
        /// bottom ring at z = -height, or on the axis for a pyramid. Two end shapes and one side
        /// surface between the rings are returned.
        /// </summary>
        private List<ElementHolder> DrawRegularPrism()
        {
            DPoint3d[] largerNodes = new DPoint3d[num_sides];
            DPoint3d[] smallerNodes = new DPoint3d[num_sides];
            double radius = FindRadius();
            // For a regular square, angleSubtended = π/2, so the vertices fall at 3π/4, 5π/4, 7π/4
            // and 9π/4.
            double angleSubtended = 2.0 * Math.PI / num_sides;
            Angle angle;
            angle = new Angle();
            angle.Radians = angleSubtended / 2.0;
            int longest = Array.IndexOf(lengths, lengths.Max());
            for (int i = 0; i < num_sides; i++)
            {
                // unequal sides: each turns by the angle it subtends, the longest closing the polygon
                angle.Radians += (regular || 0 == i) ? angleSubtended : 2.0 * Math.Asin(lengths[(i + longest) % num_sides] / (2.0 * radius));
                if (prismatic)
                {
                    largerNodes[i] = DPoint3d.FromCylindrical(radius, angle, -height);
                }
                else
                {
                    largerNodes[i] = DPoint3d.FromCylindrical(0.0, angle, -height);
                }
                smallerNodes[i] = DPoint3d.FromCylindrical(radius, angle, 0.0);
            }
            ElementHolder firstUnprocessedEndElement = bmApp.CreateShapeElement(smallerNodes, -1);
            ElementHolder secondUnprocessedEndElement = bmApp.CreateShapeElement(largerNodes, -1);
            BMGatheredElement gathered = bmApp.CreateGatheredElement();
            gathered.AddSurface(largerNodes, smallerNodes, BMdGraphicsType.NormalElement, BMdComponentType.Duct);
            ElementHolder unProcessedSurface = gathered.Create();
            List<ElementHolder> elements = new List<ElementHolder>();
            elements.Add(firstUnprocessedEndElement);
            elements.Add(secondUnprocessedEndElement);
            elements.Add(unProcessedSurface);
            return elements;
        }

        private List<ElementHolder> DrawIrregularPrism()
        {
            return null;
        }

        /// <summary>
        /// Regular polygons use R = side / (2·sin(π/n)). Irregular ones are solved numerically. For
        /// example, four sides of length 2 give 2 / (2·sin 45°) ≈ 1.414.
        /// </summary>
        private double FindRadius()
        {
            if (!regular)
            {
                // the circle through every vertex: the angles the sides subtend at its centre make a full turn
                double longest = lengths.Max(), low = 0.0, high = Math.PI;
                // Sixty halvings of [0, π] narrow the half-angle far below double precision. The
                // sum tests whether the half-angles of all sides add to π, taking the longest
                // side's half-angle past π/2 when the centre lies outside the polygon.
                for (int i = 0; i < 60; i++)
                {
                    double half = (low + high) / 2.0; // half the angle the longest side subtends
                    if (half - Math.Asin(Math.Sin(half)) + lengths.Sum(l => Math.Asin(Math.Sin(half) * (l / longest))) < Math.PI)
                        low = half;
                    else
                        high = half;
                }
                // Sides 3, 4 and 5 make the sum π at half = π/2, so R = 5 / (2·1) = 2.5.
                return longest / (2.0 * Math.Sin(low));
            }
            double alpha = Math.PI / (double)num_sides;
            return this.lengths[0] / (2.0 * Math.Sin(alpha));
        }

    }
}
