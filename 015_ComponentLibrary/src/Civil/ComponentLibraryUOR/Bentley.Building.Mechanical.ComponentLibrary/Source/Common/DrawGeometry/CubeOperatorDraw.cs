/*
 * Draws a cube-type operator: a solid cylinder stands on the base point along +Z with a plate
 * above it, and a point-string marker sits at the base point. Create3DElements overwrites
 * operatorLocation with the plate position, so a second call starts the cylinder from there. All
 * returned elements are set to normal graphics.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class CubeOperatorDraw
        {


        #region MemberVariables

        protected BMApplication bmApp;

        protected double lengthOfCube;

        protected double thicknessOfCube;

        protected double widthOfCube;

        protected double lengthOfCylinder;

        protected double diameterOfCylinder;

        protected double offsetInX;

        protected double offsetInY;

        protected DPoint3d operatorLocation;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor creates geometry for Cube Type Operator
        /// </summary>
        public CubeOperatorDraw()
            {

            }

        public CubeOperatorDraw(double cubeLength, double cubeWidth, double cubeThickness, double cylinderDiameter, double cylinderLength
            , double xOffset, double yOffset, DPoint3d currentLocation)
            {

            lengthOfCube = cubeLength;

            widthOfCube = cubeWidth;

            thicknessOfCube = cubeThickness;

            lengthOfCylinder = cylinderLength;

            diameterOfCylinder = cylinderDiameter;

            offsetInX = xOffset;

            offsetInY = yOffset;

            operatorLocation = currentLocation;

            }

        #endregion


        /// <summary>
        /// Creates the Geometry of Cube Operator Feature
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> ElementHolderList = new List<ElementHolder>();
            // Saved before operatorLocation is overwritten, so the marker still goes to the base
            // point.
            DPoint3d pointLoc = operatorLocation;

            //------------Cubical operator value--------//
            DVector3d up = DVector3d.FromXYZ(0, 0, 1);

            // The same diameter is passed twice, and the length is lengthOfCylinder along +Z.
            SolidCylinder model = new SolidCylinder(diameterOfCylinder, diameterOfCylinder, lengthOfCylinder, 0.0, operatorLocation, up);
            ElementHolderList.AddRange(model.Create3DElements());

            // The plate position uses the offsets and the cylinder length as absolute coordinates.
            // For example, offsets 2 and 3 with a cylinder length of 5 give (2, 3, 5), the top of
            // the cylinder when the base is at the origin.
            operatorLocation = DPoint3d.FromXYZ(offsetInX, offsetInY, lengthOfCylinder);

            // Plate receives thickness, length and width in that order and uses the same up vector
            // as the cylinder.
            Plate model1 = new Plate(thicknessOfCube, lengthOfCube, widthOfCube, 0.0, operatorLocation, up);
            ElementHolderList.AddRange(model1.Create3DElements());


            bmApp = new BMApplication();

            ElementHolder point = bmApp.CreatePointStringElement(pointLoc, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
            ElementHolderList.Add(point);

            foreach (ElementHolder eh in ElementHolderList)
                {
                eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                }

            return ElementHolderList;

            }

        }
    }
