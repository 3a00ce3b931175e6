/*
 * Draws a gear-box operator stacked along +Z from the origin. It adds a point-string marker at the
 * origin, a solid base column of height BaseHeight, a box plate on top of the column, and a hand
 * wheel from HandWheelDraw. The hand wheel is drawn at the origin and then translated to height
 * BaseHeight + LenToHandle, offset by HandleOffset in Y. Exceptions are swallowed, and the
 * elements gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class GearBoxOperatorDraw
        {
       
        #region MemberVariables

        protected BMApplication bmApp;

        protected double BaseHeight;

        protected double LenToHandle;

        protected double WheelDiameter;

        protected double HorCylinderLen;

        protected double HorCylinderDia;

        protected double BoxLength;

        protected double BoxHeight;

        protected double BoxThickness;

        protected double HandleOffset;

        #endregion

        #region Constructors
        /// <summary>
        /// This constructor creates the geometry of Gear Box Type Operator
        /// </summary>
        public GearBoxOperatorDraw(double BaseHeight, double LenToHandle, double WheelDiameter, double HorCylinderLen, double HorCylinderDia,
            double BoxLength, double BoxHeight, double BoxThickness, double HandleOffset)
            {
            bmApp = new BMApplication();

            this.BaseHeight = BaseHeight;

            this.LenToHandle = LenToHandle;

            this.WheelDiameter = WheelDiameter;

            this.HorCylinderLen = HorCylinderLen;

            this.HorCylinderDia = HorCylinderDia;

            this.BoxLength = BoxLength;

            this.BoxHeight = BoxHeight;

            this.BoxThickness = BoxThickness;

            this.HandleOffset = HandleOffset;
            }
        #endregion

        /// <summary>
        /// Creates the Visualization of Gear Box Operator Feature
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> eleHolder = new List<ElementHolder>();

            try
                {
                // This is the height where the hand wheel goes; e.g. a BaseHeight of 10 and a
                // LenToHandle of 4 give 14.
                double totalHeight = this.BaseHeight + this.LenToHandle;

                DPoint3d pointLoc = DPoint3d.FromXYZ(0, 0, 0);

                DPoint3d loc = pointLoc;
                bmApp = new BMApplication();
                ElementHolder point = bmApp.CreatePointStringElement(loc, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                eleHolder.Add(point);

                DVector3d up = DVector3d.FromXYZ(0, 0, 1);
                // The base column uses HorCylinderDia as its diameter and rises BaseHeight from
                // the origin.
                SolidCylinder base1 = new SolidCylinder(HorCylinderDia, HorCylinderDia, BaseHeight, 0.0, pointLoc, up);

                eleHolder.AddRange(base1.Create3DElements());


                up = DVector3d.FromXYZ(0, 0, 1);

                // The box starts where the base column ends, at z = BaseHeight.
                pointLoc = DPoint3d.FromXYZ(0, 0, BaseHeight);
                Plate model1 = new Plate(BoxHeight, BoxThickness, BoxLength, 0.0, pointLoc, up);
                eleHolder.AddRange(model1.Create3DElements());

                // This is the translation target for the hand wheel: the total height, offset by
                // HandleOffset in Y.
                pointLoc = DPoint3d.FromXYZ(0, HandleOffset, totalHeight);


                // HorCylinderLen becomes the wheel's stem length, so the rim sits that far above
                // the origin before the wheel is moved.
                HandWheelDraw handWheel = new HandWheelDraw(WheelDiameter, HorCylinderLen, DPoint3d.FromXYZ(0, 0, 0));
                List<ElementHolder> handWheelEle = handWheel.Create3DElements();

                // Moves the hand-wheel elements, drawn at the origin, using pointLoc as the target
                // and (0, 0, -1) as the direction argument.
                bmApp.TranslateElement(handWheelEle, DVector3d.FromXYZ(0, 0, -1), pointLoc);

                eleHolder.AddRange(handWheelEle);

                // This covers the hand-wheel cell too, which HandWheelDraw has already set the
                // same way.
                foreach (ElementHolder eh in eleHolder)
                    {
                    eh.SetGraphicsType(BMdGraphicsType.Normal, false);
                    }
                }

            catch (Exception)
                {
                }
            return eleHolder;

            }

        }
    }
