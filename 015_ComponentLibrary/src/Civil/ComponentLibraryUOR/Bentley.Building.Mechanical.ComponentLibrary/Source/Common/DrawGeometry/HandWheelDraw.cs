/*
 * Builds a hand-wheel operator by steering the cursor of one gathered element: a 360-degree bend
 * forms the rim, three spokes run from the hub, and a stem runs from the base point up to the
 * wheel. These parts and a point-string marker are then wrapped into one cell, which receives
 * RotAxis and RotAngle. Only an angle of exactly 45 selects the tilted layout; any other value
 * draws the upright wheel. The cursor is re-initialized before the rim, spoke and stem sections.
 * Exceptions are swallowed, and an empty list is returned if the cell was never added.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class HandWheelDraw : ValveOperatorDraw
        {

        #region MemberVariables

        protected BMApplication bmApp;

        protected double wheelDiameter;

        protected double wheelLength;

        /// <summary>
        /// The tilt is in degrees, as the DegreesToRadians calls show. Only the exact value 45
        /// changes the layout.
        /// </summary>
        protected double angle;

        protected DPoint3d location;

        protected double RotAngle;

        protected DVector3d RotAxis;

        protected double StemDiameter;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor creates the geometry of Hand Wheel Type Operator.
        /// </summary>
        public HandWheelDraw()
            {
            }

        public HandWheelDraw(double wheelDiameter, double wheelLength, DPoint3d location)
            {
            bmApp = new BMApplication();

            this.wheelDiameter = wheelDiameter;

            this.wheelLength = wheelLength;

            angle = 0;

            this.location = location;

            RotAngle = 0;

            RotAxis = DVector3d.FromXYZ(0, 0, 1);

            // The stem defaults to a sixth of the wheel diameter, e.g. 2 for a wheel of 12.
            StemDiameter = wheelDiameter / 6;
            }

        public HandWheelDraw(double wheelDiameter, double wheelLength, double angle, DPoint3d location)
            {
            bmApp = new BMApplication();

            this.wheelDiameter = wheelDiameter;

            this.wheelLength = wheelLength;

            this.angle = angle;

            this.location = location;

            RotAngle = 0;

            RotAxis = DVector3d.FromXYZ(0, 0, 1);

            StemDiameter = wheelDiameter / 6;
            }

        /// <summary>
        /// This is the only overload that sets a cell rotation and an explicit stem diameter; the
        /// other overloads pass a zero angle about +Z.
        /// </summary>
        public HandWheelDraw(double wheelDiameter, double wheelLength, DPoint3d location, double RotAngle, DVector3d RotAxis, double StemDiameter)
            {
            bmApp = new BMApplication();

            this.wheelDiameter = wheelDiameter;

            this.wheelLength = wheelLength;

            angle = 0;

            this.location = location;

            this.RotAngle = RotAngle;

            this.RotAxis = RotAxis;

            this.StemDiameter = StemDiameter;
            }

        #endregion

        /// <summary>
        /// Creates the Visualization of Hand Wheel Operator as a cell.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> wheelElements = new List<ElementHolder>();

            List<ElementHolder> cellElements = new List<ElementHolder>();

            try
                {
                BMGatheredElement gatheredElem = bmApp.CreateGatheredElement();

                BMechEndData endData = new BMechEndData();
                // The rim cross-section is a circle a sixth of the wheel diameter wide.
                endData.Width = wheelDiameter / 6;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.Circular;

                gatheredElem.Cursor.Initialize();

                // tiltOffset is used only in the 45 branch, where it is scaled by 0.85.
                double tiltOffset = wheelLength * Math.Sin(angle);

                DPoint3d basePoint = location;
                // The rim path starts half a diameter in -Y from the hub, and the bend radius
                // below equals that half-diameter. For a diameter of 12, a length of 10 and a base
                // at the origin, the start is (0, -6, 10) and the hub is (0, 0, 10).
                DPoint3d rimStart = DPoint3d.FromXYZ(basePoint.x, basePoint.y - wheelDiameter / 2, basePoint.z + wheelLength);
                DPoint3d hubCenter = DPoint3d.FromXYZ(basePoint.x, basePoint.y, basePoint.z + wheelLength);

                // This is the stem rotation about Y in degrees: -90 for the upright wheel and -90
                // + 45 = -45 for the tilted one.
                double stemAngle = -90;

                if (angle == 45)
                    {
                    stemAngle = -90 + angle;
                    // The tilted hub and rim start move in X by 85% of tiltOffset and drop to
                    // three quarters of wheelLength.
                    hubCenter = DPoint3d.FromXYZ(basePoint.x + tiltOffset * 0.85, basePoint.y, basePoint.z + wheelLength * 0.75);
                    rimStart = DPoint3d.FromXYZ(basePoint.x + tiltOffset * 0.85, basePoint.y - wheelDiameter / 2, basePoint.z + wheelLength * 0.75);
                    // The rim cursor is tilted 45 degrees about Y before the bend is added.
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(angle));
                    }

                //------------Wheel rim------------//
                gatheredElem.Cursor.Location = rimStart;
                gatheredElem.AddRadiusBend(endData, wheelDiameter / 2, 360, DPoint3d.FromXYZ(0, 0, 1), BMdComponentType.Equipment, BMdGraphicsType.Normal);

                //------------Spokes------------//
                gatheredElem.Cursor.Initialize();

                if (angle == 45)
                    {
                    // In the tilted layout the first two spokes share one cursor without
                    // re-initializing, so the second spoke's Y and X turns are applied after the
                    // first spoke's. The third spoke starts from a fresh cursor turned 45 degrees
                    // about Y.
                    gatheredElem.Cursor.Location = hubCenter;
                    SetSpokeSection(endData);
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(10));
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(110));
                    AddSpoke(gatheredElem, endData);

                    gatheredElem.Cursor.Location = hubCenter;
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(15));
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(110));
                    AddSpoke(gatheredElem, endData);

                    gatheredElem.Cursor.Initialize();
                    gatheredElem.Cursor.Location = hubCenter;
                    SetSpokeSection(endData);
                    gatheredElem.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(45));
                    AddSpoke(gatheredElem, endData);
                    }
                else
                    {
                    // Each pass resets only the cursor location to the hub, not its orientation,
                    // so each 110-degree turn about X is applied to the orientation left by the
                    // previous spoke.
                    for (int spoke = 0; spoke < 3; spoke++)
                        {
                        gatheredElem.Cursor.Location = hubCenter;
                        SetSpokeSection(endData);
                        gatheredElem.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(110));
                        AddSpoke(gatheredElem, endData);
                        }
                    }

                //------------Stem------------//
                gatheredElem.Cursor.Initialize();
                gatheredElem.Cursor.Location = basePoint;
                // endData is shared with the spokes, so its width and shape are set again here for
                // the stem.
                endData.Width = StemDiameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.Circular;
                gatheredElem.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(stemAngle));
                // The stem length is wheelLength, the distance from the base point up to the wheel
                // height.
                gatheredElem.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Equipment, wheelLength);

                wheelElements.Add(gatheredElem.Create());

                // The marker is added to the cell's members at location.
                ElementHolder point = bmApp.CreatePointStringElement(location, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                wheelElements.Add(point);

                DPoint3d cellOrigin = DPoint3d.FromXYZ(0, 0, 0);
                // Wraps the wheel and the marker into one cell with origin (0, 0, 0), passing
                // RotAxis and RotAngle.
                ElementHolder cell = bmApp.CreateMSCellElement(wheelElements, cellOrigin, 0, RotAxis, RotAngle);
                cellElements.Add(cell);

                foreach (ElementHolder eh in cellElements)
                    {
                    eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                    }
                }

            catch (Exception)
                {
                }
            return cellElements;

            }

        /// <summary>
        /// The spoke section is a circle a seventh of the wheel diameter wide, e.g. about 1.71 for
        /// a wheel of 12.
        /// </summary>
        private void SetSpokeSection(BMechEndData endData)
            {
            endData.Width = wheelDiameter / 7;
            endData.Depth = endData.Width;
            endData.Shape = BMdEndShape.Circular;
            }

        /// <summary>
        /// Each spoke runs half the wheel diameter from the cursor, the distance from the hub to
        /// the rim.
        /// </summary>
        private void AddSpoke(BMGatheredElement gatheredElem, BMechEndData endData)
            {
            gatheredElem.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Equipment, wheelDiameter / 2);
            }

        }
    }
