/*
 * Builds a rectangular solid block from its breadth, length and height at the origin, then places
 * it along a direction at a location. The constructors store the values, defaulting the offset to
 * 0, the location to the origin and the direction to the Y axis. Create3DElements returns an empty
 * list for any dimension at or below the tolerance. Otherwise it creates one solid and passes it
 * to TranslateElement.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class Plate : EquipmentGeometry
    {
        public double length;
        public double breadth;
        public double height;
        public double eccentricOffSet;      //the eccentric offset of the center of the plate



        /// <summary>
        /// Plate(2, 1, 0.5) ends up with offset 0, location (0,0,0) and direction UnitY through the
        /// chained constructors.
        /// </summary>
        public Plate(double length, double breadth, double height)
            : this(length, breadth, height, 0)
        {
        }

        public Plate(double length, double breadth, double height,
                        double eccentricOffSet)
            : this(length, breadth, height, eccentricOffSet, DPoint3d.Zero, DVector3d.UnitY)
        {
        }

        public Plate(double length, double breadth, double height,
                        double eccentricOffSet, DPoint3d location,
                        DVector3d direction)
        {
            bmApp = new BMApplication();
            this.length = length;
            this.breadth = breadth;
            this.height = height;
            this.eccentricOffSet = eccentricOffSet;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // A single dimension at or below the tolerance is enough to skip drawing. Unlike some
            // round shapes, length is not taken as an absolute value, so a negative length also
            // yields an empty list.
            if (breadth <= Constants.ThicknessTolerance || height <= Constants.ThicknessTolerance || length <= Constants.ThicknessTolerance)
            {
                return elements;
            }

            try
            {
                BMGatheredElement element = bmApp.CreateGatheredElement();

                BMechEndData endData = new BMechEndData();
                endData.Width = breadth;
                endData.Depth = height;
                endData.Shape = BMdEndShape.Rect;

                element.Cursor.Initialize();
                element.Cursor.Location = DPoint3d.Zero;

                // The argument order is breadth, length, height, which differs from the field
                // order.
                element.AddRectangularSolid(breadth, length, height,
                                            BMdGraphicsType.NormalElement, BMdComponentType.Duct);
                elements.Add(element.Create());
            }
            catch (Exception)
            {
                throw;
            }

            // The block is built at the origin and only placed here.
            return bmApp.TranslateElement(elements, direction, location);
        }

    }
}
