/*
 * Builds a single vertical dummy leg that rises along +z from a point set just below the origin by
 * an overlap. The overlap is derived from the pipe and support diameters. Setup must run first so
 * pipeDiameter, supportDiameter and supportHeight are filled. Create3DElements then computes the
 * overlap, sets the support point there, adds a marker circle, the leg cylinder and a point symbol
 * at that same spot, and stores the support length and symbology. Exceptions in both methods are
 * swallowed, leaving any elements already added.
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
    public class DummyLegSupport : Supports
    {
        protected double supportDiameter;
        protected double supportHeight;

        public DummyLegSupport()
            : base()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> comp = new List<ElementHolder>();
            try
            {
                Setup(); //To setup the ECProperty Values

                _app.CreateGatheredElement();

                double x_Coord = 0, y_Coord = 0, z_Coord = 0;
                x_Coord = 0; y_Coord = 0; z_Coord = 0;

                /*****************
                 * Calculating the z-coordinate
                 *****************/
                double pipeDiaSquare = Math.Pow(pipeDiameter, 2);
                // The overlap comes from apothem = sqrt(D² - (D/2 + 0.1·s)²) and overlap = D -
                // apothem. With D 100 and s 50: 100² - 55² = 6975, the root is about 83.5, and the
                // overlap is about 16.5, so the leg starts at z ≈ -16.5.
                double apothemSquare = Math.Pow(pipeDiameter / 2 + supportDiameter / 2 * 0.2, 2);
                // If the support diameter is more than five times the pipe diameter, the argument
                // is negative and Math.Sqrt yields NaN. Every z derived from it is then NaN.
                double apothem = Math.Sqrt(pipeDiaSquare - apothemSquare);
                double overlapPipe = pipeDiameter - apothem;

                double overlap = overlapPipe;
                z_Coord = -overlap;

                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);
                DPoint3d location = DPoint3d.FromXYZ(x_Coord, y_Coord, z_Coord);
                SetSupportPoint(location);

                Ellipse circle = new Ellipse(supportDiameter / 30, supportDiameter / 30, location, zAxis);
                comp.AddRange(circle.Create3DElements());

                SolidCylinder dummyLeg = new SolidCylinder(supportDiameter,
                                                                supportDiameter,
                                                                supportHeight,
                                                                0,
                                                                location,
                                                                zAxis);
                comp.AddRange(dummyLeg.Create3DElements());

                // This is the same point as the leg start, rebuilt from -overlap.
                location = DPoint3d.FromXYZ(0.00, 0.00, -overlap);
                ElementHolder pointSymbol = _app.CreatePointStringElement(location, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                comp.Add(pointSymbol);

                // The overlap is ignored here: D/2 + supportHeight, for example 50 + 300 = 350.
                supportLength = (pipeDiameter / 2) + supportHeight;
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
            string aKey = "";
            try
            {
                if (SetPipeDiameter())
                {
                    aKey = "SUPPORT_DIAMETER";
                    supportDiameter = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "SUPPORT_HEIGHT";
                    supportHeight = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
