/*
 * Draws a T-bar handle: a solid cylinder stands on operatorLocation along +Z, a plate lies across
 * its top directed along -X, and a point-string marker sits at operatorLocation. The constructor
 * derives the plate's width and thickness from its length, and the column diameter follows from
 * those, so two lengths and a point are enough. operatorLocation is read but never changed while
 * drawing.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class TBarHandleDraw
        {


        #region MemberVariables

        protected BMApplication bmApp;

        protected double vertCylinderLen;

        protected double horCylinderLen;

        protected DPoint3d operatorLocation;

        protected double horCylinderWidth;

        protected double horCylinderThickness;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor create T-bar Handle type operator with Different configurations
        /// </summary>
        public TBarHandleDraw()
            {

            }

        public TBarHandleDraw(double verticalLength, double horrizontalLength, DPoint3d currentlocation)
            {

            vertCylinderLen = verticalLength;

            horCylinderLen = horrizontalLength;

            operatorLocation = currentlocation;

            // The width is a fifth of the bar length and the thickness is a fifth of the width; a
            // length of 10 gives a width of 2 and a thickness of 0.4.
            horCylinderWidth = horCylinderLen / 5;

            horCylinderThickness = horCylinderWidth / 5;

            }

        #endregion

        /// <summary>
        /// Create the Geometry of T-Bar Type Operator.
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> baseAssemblyElement = new List<ElementHolder>();

            // The column diameter is the thickness times five, which equals the plate width, e.g.
            // 2 for a bar length of 10.
            SolidCylinder model = new SolidCylinder(horCylinderThickness * 5, horCylinderThickness * 5, vertCylinderLen, 0.0, operatorLocation, DVector3d.FromXYZ(0.0, 0.0, 1.0));
            List<ElementHolder> cylinder = model.Create3DElements();
            baseAssemblyElement.AddRange(cylinder);

            // The plate is anchored at absolute coordinates (horCylinderLen / 2, 0,
            // vertCylinderLen) and directed along -X; a length of 10 and a height of 8 put it at
            // (5, 0, 8).
            Plate model1 = new Plate(horCylinderLen, horCylinderWidth, horCylinderThickness, 0.0, DPoint3d.FromXYZ(horCylinderLen / 2, 0, vertCylinderLen), DVector3d.FromXYZ(-1, 0, 0));
            List<ElementHolder> cube = model1.Create3DElements();
            baseAssemblyElement.AddRange(cube);


            bmApp = new BMApplication();

            ElementHolder point = bmApp.CreatePointStringElement(operatorLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
            baseAssemblyElement.Add(point);

            foreach (ElementHolder eh in baseAssemblyElement)
                {
                eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                }

            return baseAssemblyElement;
            }
        }

    }
