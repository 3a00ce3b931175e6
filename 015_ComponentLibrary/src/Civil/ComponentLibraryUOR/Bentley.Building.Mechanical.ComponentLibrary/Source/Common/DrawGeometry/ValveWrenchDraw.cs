/*
 * Draws a valve-wrench operator in the XZ plane. A shaft of length leverLength runs from location
 * in the direction (cos angle, 0, sin angle), and a short cylinder at the shaft tip points a
 * quarter turn back from that direction. A quarter-circle rectangular bend at the tip is added as
 * construction graphics, and a point-string marker at location is added last. The angle is stored
 * in radians, and exceptions are swallowed so the elements built so far are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class ValveWrenchDraw : ValveOperatorDraw
        {


        #region MemberVariables

        protected BMApplication bmApp;

        protected double leverDiameter;

        protected double leverLength;

        protected double shaftDiameter;

        protected double angle;

        protected DPoint3d location;
        #endregion

        #region Constructors
        /// <summary>
        /// This constructor creates the geometry of Valve Wrench Type Operator.
        /// </summary>
        public ValveWrenchDraw()
            {
            }

        public ValveWrenchDraw(double leverDiameter, double leverLength, DPoint3d location)
            {
            this.leverDiameter = leverDiameter;

            this.leverLength = leverLength;

            // π/2 radians points the shaft straight up, because the direction is (cos, 0, sin).
            angle = Math.PI / 2;

            this.location = location;

            // The shaft diameter is a tenth of the lever length, e.g. 0.5 for a length of 5.
            shaftDiameter = leverLength * 0.1;
            }


        public ValveWrenchDraw(double leverDiameter, double leverLength, double angle, DPoint3d location)
            {
            this.leverDiameter = leverDiameter;

            this.leverLength = leverLength;

            // The angle is given in degrees and stored in radians, e.g. 90 becomes π/2.
            this.angle = angle * Math.PI / 180;

            this.shaftDiameter = leverLength * 0.1;

            this.location = location;
            }

        #endregion


        /// <summary>
        /// Creates Valve Wrench type operator with handle.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> eleHolder = new List<ElementHolder>();

            try
            {
                // For an angle of π/2 the direction is (0, 0, 1), so the shaft rises leverLength
                // from location.
                SolidCylinder handleCoulmn = new SolidCylinder(shaftDiameter, shaftDiameter, leverLength, 0.0, location, DVector3d.FromXYZ(Math.Cos(angle), 0.0, Math.Sin(angle)));
                eleHolder.AddRange(handleCoulmn.Create3DElements());

                //------------Cylinder------------//
                SolidCylinder handleOperator = new SolidCylinder(shaftDiameter, shaftDiameter, leverDiameter / 2, 0.0,
                    DPoint3d.FromXYZ(location.X + Math.Cos(angle) * leverLength, location.Y, location.Z + Math.Sin(angle) * leverLength), DVector3d.FromXYZ(Math.Cos(angle - Math.PI / 2), 0.0, Math.Sin(angle - Math.PI / 2)));
                // The end cylinder built above starts at the shaft tip and points along angle -
                // π/2. With angle π/2, leverLength 5 and location at the origin, it starts at (0,
                // 0, 5) and runs leverDiameter / 2 along +X.
                eleHolder.AddRange(handleOperator.Create3DElements());

                // Only the two cylinders are set to normal here; the bend and the marker get their
                // own settings below.
                foreach (ElementHolder eh in eleHolder)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                }

                bmApp = new BMApplication();

                BMechEndData endData = new BMechEndData();

                BMGatheredElement openGatheredElem = bmApp.CreateGatheredElement();

                // The bend section is rectangular, with width (leverDiameter - shaftDiameter) / 2
                // and depth shaftDiameter, and the radius is (leverDiameter + shaftDiameter) / 4.
                // A lever diameter of 4 and a shaft of 0.5 give a width of 1.75 and a radius of
                // 1.125.
                endData.Width = (leverDiameter - shaftDiameter) / 2;
                endData.Depth = shaftDiameter;
                endData.Shape = BMdEndShape.Rectangular;
                DPoint3d up = DPoint3d.FromXYZ(0, 0, 1);

                openGatheredElem.Cursor.Initialize();
                // The bend starts one radius in -Y from the shaft tip, so the tip lies one radius
                // away from the start.
                openGatheredElem.Cursor.Location = DPoint3d.FromXYZ(location.X + Math.Cos(angle) * leverLength, location.Y - (leverDiameter + shaftDiameter) / 4, location.Z + Math.Sin(angle) * leverLength);

                openGatheredElem.AddRadiusBend(endData, (leverDiameter + shaftDiameter) / 4, 90, up, BMdComponentType.Equipment, BMdGraphicsType.Normal);
                openGatheredElem.SaveBodySet(openGatheredElem.Cursor.Location, 0);


                ElementHolder crosshair = openGatheredElem.Create();
                // The bend is marked as construction both by its graphics type and by the
                // Construction flag, and it gets colour index 4.
                crosshair.SetGraphicsType(BMdGraphicsType.Construction, false);
                crosshair.Color = 4;
                crosshair.Construction = true;
                eleHolder.Add(crosshair);



                ElementHolder point = bmApp.CreatePointStringElement(location, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                point.SetGraphicsType(BMdGraphicsType.Normal, false);
                eleHolder.Add(point);

            }
            catch (Exception)
            {
            }

            return eleHolder;

        }
        }
    }
