/*
 * Builds a solid round body whose two ends may differ in diameter and may be eccentric. The
 * constructors pass everything to the Cylindrical base. Create3DElements first tries the base
 * class's simple-cylinder builder and then its simple eccentric-cone builder, returning the first
 * non-null list unchanged. Only when both return null does it build its own solid from two square
 * curved-corner profiles and place it with TranslateElement.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// A utility class for creating an Equipment Solid with a round (circular cross-section)
    /// </summary>
    public class SolidCylinder : Cylindrical
    {
        public SolidCylinder(double diameter, double length, double eccentricOffSet)
            : base(diameter, length, eccentricOffSet)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location)
            : base(topDiameter, bottomDiameter, length, eccentricOffSet, location)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, double eccentricOffSet,
                            DPoint3d location, DVector3d direction)
            : base(topDiameter, bottomDiameter, length, eccentricOffSet, location, direction)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, DPoint3d eccentricVector,
                            DPoint3d location, DVector3d direction)
            : base(topDiameter, bottomDiameter, length, eccentricVector, location, direction)
        { }

        /// <summary>
        /// Generate geometry for the object
        /// </summary>
        /// <returns>An array of ElementHolder instance</returns>

        public override System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            // This starts as null rather than empty, so the size guard below returns null to the
            // caller.
            List<ElementHolder> eleList = null;

            // && binds tighter than ||. The guard fires when both diameters are within the
            // tolerance or the length is, and a negative length also stops here.
            if (topDiameter <= Constants.ThicknessTolerance && bottomDiameter <= Constants.ThicknessTolerance || length <= Constants.ThicknessTolerance)
            {
                return eleList;
            }

            try
            {
                // A non-null list from either helper returns at once and skips the
                // TranslateElement step at the end.
                eleList = CreateSimpleCylinderElements(true);
                if (eleList != null)
                {
                    return eleList;
                }

                eleList = CreateSimpleEccentricConeElements(true);
                if (eleList != null)
                {
                    return eleList;
                }

                eleList = new List<ElementHolder>();

                DPoint3d pos = DPoint3d.Zero;


                BMGatheredElement gEle = bmApp.CreateGatheredElement();
                BMechEndData endData1 = new BMechEndData();
                BMechEndData endData2 = new BMechEndData();
                // Depth is set equal to Width, so each end profile is square with curved corners,
                // sized by its own diameter.
                endData1.Width = topDiameter;
                endData1.Depth = endData1.Width;
                endData1.Shape = BMdEndShape.RectWithCurves;
                endData2.Width = bottomDiameter;
                endData2.Depth = endData2.Width;
                endData2.Shape = BMdEndShape.RectWithCurves;
                gEle.Cursor.Initialize();
                gEle.Cursor.Location = pos;

                // The solid spans the two profiles over length and is offset by the inherited
                // eccentricVector.
                gEle.AddSolid(endData1, endData2, eccentricVector, BMdGraphicsType.NormalElement, BMdComponentType.Duct, length);
                eleList.Add(gEle.Create());

            }
            catch (Exception)
            {
                throw;
            }

            // Only the general path built here is placed with direction and location.
            return bmApp.TranslateElement(eleList, direction, location);

        }
    }

}
