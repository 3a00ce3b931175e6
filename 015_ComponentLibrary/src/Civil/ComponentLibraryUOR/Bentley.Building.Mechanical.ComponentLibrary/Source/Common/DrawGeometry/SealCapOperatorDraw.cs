/*
 * Draws a seal-cap operator as a single solid cylinder at the origin along +Z, with a point-string
 * marker at the same origin, and sets all elements to normal graphics. No location is stored, so
 * the result is always built at the origin. Any exception is swallowed, and the list holds
 * whatever was added before the failure.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class SealCapOperatorDraw
        {
       

        #region MemberVariables

        protected BMApplication bmApp;

        protected double LenOfCylinder;

        protected double DiaOfCylinder;

        #endregion

        #region Constructors
        /// <summary>
        /// This constructor creates the geometry of Seal Cap Operator
        /// </summary>
        public SealCapOperatorDraw(double LenOfCylinder, double DiaOfCylinder)
            {
            bmApp = new BMApplication();

            this.LenOfCylinder = LenOfCylinder;

            this.DiaOfCylinder = DiaOfCylinder;
            }

        #endregion

        /// <summary>
        /// Creates the Visualization of Seal Cap Operator Feature.
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> eleHolder = new List<ElementHolder>();

            try
                {
                DPoint3d pointLoc = DPoint3d.FromXYZ(0, 0, 0);
                // DiaOfCylinder is passed for both diameter arguments, and LenOfCylinder is the
                // length along +Z.
                SolidCylinder model = new SolidCylinder(DiaOfCylinder, DiaOfCylinder, LenOfCylinder, 0.0, pointLoc, DVector3d.FromXYZ(0.0, 0.0, 1.0));
                eleHolder.AddRange(model.Create3DElements());

                bmApp = new BMApplication();

                ElementHolder point = bmApp.CreatePointStringElement(pointLoc, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                eleHolder.Add(point);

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
