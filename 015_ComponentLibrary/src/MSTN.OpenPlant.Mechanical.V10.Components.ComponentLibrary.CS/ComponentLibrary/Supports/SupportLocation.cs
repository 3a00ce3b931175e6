/*
 * Builds a plain plate marking a support location below the pipe centre. Setup copies the pipe
 * diameter and the breadth, width and height properties into fields. Create3DElements places the
 * plate at z = -height/2 and runs CheckForInvalidValue on height and width against the pipe
 * diameter. It then sets the support point at the pipe bottom and adds a point symbol at the
 * origin. The support length is half the plate height, and exceptions in both methods are
 * swallowed.
 */
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using System;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class SupportLocation : Supports
    {
        protected double breadth;
        protected double width;
        protected double height;

        public SupportLocation()
            : base()
        {
            _app = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> comp = new List<ElementHolder>();
            try
            {
                Setup(); //To setup the ECProperty Values

                _app.CreateGatheredElement();


                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);
                // With SUPPORT_HEIGHT 300, the plate location is z = -150.
                currentLocation = DPoint3d.FromXYZ(0, 0, -height / 2);
                // These checks run after Setup copied the values into fields, so the plate below
                // uses the values read before them.
                this.CheckForInvalidValue("SUPPORT_HEIGHT", pipeDiameter, pipeDiameter + 1);
                this.CheckForInvalidValue("SUPPORT_WIDTH", pipeDiameter, pipeDiameter + 1);
                // The plate takes height, width and breadth in that order.
                Plate PP = new Plate(height, width, breadth, 0, currentLocation, zAxis);
                comp.AddRange(PP.Create3DElements());
                // The support point is at the pipe bottom, -50 for a 100 pipe, separate from the
                // plate's location.
                currentLocation = DPoint3d.FromXYZ(0, 0, -(pipeDiameter / 2));
                SetSupportPoint(currentLocation);


                currentLocation = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder pointSymbol = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                comp.Add(pointSymbol);

                // Half the plate height, for example 150 for 300.
                supportLength = height / 2;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref comp);
            }
            catch (Exception ex)
            {
            }
            return comp;
        }

        /// <summary>
        /// To setup the ECProperty values from the instance after modification
        /// </summary>
        public override void Setup()
        {
            try
            {
                // If SetPipeDiameter returns false, breadth, width and height keep their previous
                // values, 0 on a fresh object.
                if (SetPipeDiameter())
                {
                    breadth=_bmECObject.Instance.GetPropertyValue("SUPPORT_BREADTH").DoubleValue;

                    width = _bmECObject.Instance.GetPropertyValue("SUPPORT_WIDTH").DoubleValue;

                    height = _bmECObject.Instance.GetPropertyValue("SUPPORT_HEIGHT").DoubleValue;
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
