/*
 * Draws a cone-type operator as one Cylindrical solid at the origin along +Z, plus a point-string
 * marker at the same origin, and marks all elements as normal graphics. Any exception inside
 * Create3DElements is swallowed, so the caller gets whatever was added before the failure, which
 * may be an empty list.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class ConeOperatorDraw
        {


        #region MemberVariables

        protected BMApplication bmApp;

        protected double ConeHeight;

        protected double DiameterOfCone;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor creates geometry for Cone Type Operator.
        /// </summary>
        public ConeOperatorDraw(double ConeHeight, double DiameterOfCone)
            {
            bmApp = new BMApplication();

            this.ConeHeight = ConeHeight;

            this.DiameterOfCone = DiameterOfCone;
            }

        #endregion

        /// <summary>
        /// Creates the Visualization of Cone Operator Feature
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {

            List<ElementHolder> eleHolder = new List<ElementHolder>();

            try
                {
                // This operator has no location field, so its geometry is always built at the
                // origin.
                DPoint3d pointLoc = DPoint3d.FromXYZ(0, 0, 0);

                // The first size argument is a tenth of DiameterOfCone and the second is the full
                // value, e.g. 1 and 10, and that difference gives the taper.
                Cylindrical model = new Cylindrical(DiameterOfCone *0.1, DiameterOfCone, ConeHeight, 0.0, pointLoc, DVector3d.FromXYZ(0.0, 0.0, 1.0));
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
