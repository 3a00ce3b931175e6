/*
 * Builds a bar-handle operator from three solid cylinders and a point-string marker. A narrow
 * lower column runs along +Z, a wider upper column is stacked on it, and a horizontal bar along +X
 * is centred on the upper column. Create3DElements moves operatorLocation upward as each part is
 * placed, so afterwards the field holds the last placement point and a second call starts from
 * there. The marker sits at the original base point, and every returned element is set to normal
 * graphics.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class BarHandleDraw
        {


        #region MemberVariables

        protected BMApplication bmApp;

        protected double LenOfVertCylinder;

        protected double LenOfHorCylinder;

        protected DPoint3d operatorLocation;

        protected double diameter;
        #endregion

        #region Constructors

        /// <summary>
        /// This constructor create Handle type operators with Different configurations
        /// </summary>
        public BarHandleDraw()
            {

            }

        /// <summary>
        /// Stores the sizes and the base point. The parameterless constructor leaves all of them at
        /// their default values.
        /// </summary>
        public BarHandleDraw(double verticalLength, double horrizontalLength, double cylinderDiameter, DPoint3d currentlocation)
            {

            LenOfVertCylinder = verticalLength;

            LenOfHorCylinder = horrizontalLength;

            operatorLocation = currentlocation;

            diameter = cylinderDiameter;

            }

        #endregion

        /// <summary>
        /// Creates the Visualization of Bar Handle Operator Feature
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> baseAssemblyElement = new List<ElementHolder>();


            // Saves the starting point before operatorLocation is overwritten below, so the marker
            // still lands at the base.
            DPoint3d pointLoc = operatorLocation;
            // The lower column takes 75% of the vertical length and the upper column takes the
            // rest; for a LenOfVertCylinder of 8 that gives 6 and 2.
            double lowerColumnLength = LenOfVertCylinder * 0.75;
            SolidCylinder model = new SolidCylinder(diameter, diameter, lowerColumnLength, 0.0, operatorLocation, DVector3d.FromXYZ(0.0, 0.0, 1.0));
            List<ElementHolder> colum1 = model.Create3DElements();

            // A part that returns null is skipped so the other parts still appear.
            if (colum1 != null)
                {
                baseAssemblyElement.AddRange(colum1);
                }

            operatorLocation = DPoint3d.FromXYZ(operatorLocation.x, operatorLocation.y, operatorLocation.z + lowerColumnLength);

            // The upper column is 1.5 times the handle diameter, e.g. 3 for a diameter of 2.
            double diacol = diameter * 1.5;
            double upperColumnLength = LenOfVertCylinder - lowerColumnLength;

            SolidCylinder model1 = new SolidCylinder(diacol, diacol, upperColumnLength, 0.0, operatorLocation, DVector3d.FromXYZ(0.0, 0.0, 1.0));
            List<ElementHolder> colum2 = model1.Create3DElements();

            if (colum2 != null)
                {
                baseAssemblyElement.AddRange(colum2);
                }

            double h = diameter;
            double w = LenOfHorCylinder;

            // The bar starts half its length in -X so it is centred on the column axis. Its z is
            // the absolute value lowerColumnLength + upperColumnLength / 2, e.g. 6 + 1 = 7 for a
            // vertical length of 8.
            operatorLocation = DPoint3d.FromXYZ(operatorLocation.x - w * 0.5, operatorLocation.y, lowerColumnLength + upperColumnLength * 0.5);

            SolidCylinder model3 = new SolidCylinder(h, h, w, 0, operatorLocation, DVector3d.FromXYZ(1, 0, 0));

            List<ElementHolder> colum3 = model3.Create3DElements();

            if (colum3 != null)
                {
                baseAssemblyElement.AddRange(colum3);
                }


            bmApp = new BMApplication();
            ElementHolder point = bmApp.CreatePointStringElement(pointLoc, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
            baseAssemblyElement.Add(point);

            foreach (ElementHolder eh in baseAssemblyElement)
                {
                eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                }



            return baseAssemblyElement;

            }

        }
    }
