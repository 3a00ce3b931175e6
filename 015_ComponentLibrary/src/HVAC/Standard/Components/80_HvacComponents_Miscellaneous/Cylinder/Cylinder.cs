/*
 * Builds a single round body of the given length along offsetVec, optionally closed by an annular
 * end, and places it at the location and direction passed to the constructor. Create3DElements
 * builds one gathered element through the inherited _bmApp, then moves the whole list with
 * TranslateElement.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {

    /// <summary>
    /// This class creates Components for a Cylinder.
    /// These are used in different compnents.
    /// </summary>
    public class Cylinder : HvacBaseGeometry
        {

        /// <summary>
        /// Sets the diameter for both ends of the surface.
        /// </summary>
        private double topDiameter;
        /// <summary>
        /// Only shapes the end ring, which is drawn when this value is smaller than topDiameter.
        /// </summary>
        private double bottomDiameter;
        private double length;
        private DVector3d offsetVec;
        private double shellThickness;

        /// <summary>
        /// Create a Cylinder with the given geometry
        /// </summary>
        public Cylinder(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, DPoint3d location, DVector3d direction, double shellThickness)
            {
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length = length;
            this.offsetVec = offsetVec;
            this._location = location;
            this._direction = direction;
            this.shellThickness = shellThickness;
            }

        /// <summary>
        /// Create 3D elements
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();

            // Nothing to draw if dimensions are zero
            if ((topDiameter <= 0.0001 && bottomDiameter <= 0.0001)
              || System.Math.Abs(length) <= 0.0001)
                {
                return elementList;
                }

            double tp, bt;
            tp = topDiameter;
            bt = bottomDiameter;

            // The element is added only as the last step, so an exception from the library leaves
            // the list empty; the empty list still goes through TranslateElement.
            try
                {
                
                DPoint3d offset = DPoint3d.Zero;
                BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
                BMechEndData endProfile1 = new BMechEndData();
                BMechEndData endProfile2 = new BMechEndData();
                endProfile1.Width = tp;
                endProfile1.Depth = tp;
                endProfile1.Shape = BMdEndShape.Round;
                endProfile1.Discipline = _discipline;
                endProfile2.Width = bt;
                endProfile2.Depth = bt;
                endProfile2.Shape = BMdEndShape.Round;
                endProfile2.Discipline = _discipline;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = offset;
                // Both ends of the surface use endProfile1, so the body keeps the top diameter
                // along its whole length.
                gatheredElement.AddSurface(endProfile1, endProfile1, (DPoint3d)offsetVec, BMdGraphicsType.Body, BMdComponentType.Miter, length, shellThickness);
                // A bottom diameter of 6 under a top of 8 adds a ring from diameter 6 out to 8; an
                // equal or larger bottom diameter adds no ring.
                if (bt < tp)
                    {
                    gatheredElement.AddDifference(endProfile1, endProfile2, DPoint3d.Zero, BMdComponentType.Miter, BMdGraphicsType.Body);
                    }
                elementList.Add(gatheredElement.Create());
                }
            catch (System.Exception)
                {
                }

            // Moves and orients every element in the list to _location and _direction in one call.
            return _bmApp.TranslateElement(elementList, _direction, _location);


            }

        }

    }
