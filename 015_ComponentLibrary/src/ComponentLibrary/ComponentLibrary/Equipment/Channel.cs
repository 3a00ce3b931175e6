/*
 * Builds a straight round duct shell whose two ends may differ in diameter, offset from each other
 * by an eccentric vector and given an optional wall thickness. The constructors only store values.
 * Scalar offsets become a Y-direction vector, and unset location, direction and thickness fall
 * back to the origin, the Y axis and 0. Create3DElements then builds one gathered surface at the
 * origin and passes it to TranslateElement, which places it along the stored direction at the
 * stored location.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Right channel with round (circular cross-section)
    /// </summary>
    public class Channel : EquipmentGeometry
    {
        #region Equipment Ducts
        /// <summary>
        /// Diameters of the two cylindrical end profiles, near end first. The four-argument
        /// constructor uses one value for both. depth is shared by both ends.
        /// </summary>
        public double topDiameter;
        public double bottomDiameter;
        public double depth;
        public double length;

        /// <summary>
        /// Offset of the far end from the near end, passed as is to AddSurface. The scalar-offset
        /// constructors turn an offset e into (0, e, 0).
        /// </summary>
        public DPoint3d eccentricVector;
        #endregion

        /// <summary>
        /// Wall thickness passed to AddSurface. Only the constructor that takes a shellThickness
        /// argument sets anything other than 0.
        /// </summary>
        public double shellThickness;

        public Channel(double diameter, double depth, double length, double eccentricOffSet)
            : this(diameter, diameter, depth, length, eccentricOffSet, DPoint3d.Zero)
        {
        }

        public Channel(double topDiameter, double bottomDiameter, double depth, double length, double eccentricOffSet, DPoint3d location)
            : this(topDiameter, bottomDiameter, depth, length, eccentricOffSet, location, DVector3d.UnitY)
        {
            this.shellThickness = 0;
        }

        public Channel(double topDiameter, double bottomDiameter, double depth, double length,
                    double eccentricOffSet, DPoint3d location, DVector3d direction)
            : this(topDiameter, bottomDiameter, depth, length, DPoint3d.FromXYZ(0, eccentricOffSet, 0),
                    location, direction)
        {
            this.shellThickness = 0;
        }

        public Channel(double topDiameter, double bottomDiameter, double depth, double length,
                    DPoint3d eccentricVector, DPoint3d location, DVector3d direction, double shellThickness)
        {
            bmApp = new BMApplication();
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.depth = depth;
            this.length = length;
            this.eccentricVector = eccentricVector;
            this.location = location;
            this.direction = direction;
            this.shellThickness = shellThickness;
        }

        public Channel(double topDiameter, double bottomDiameter, double depth, double length,
                    DPoint3d eccentricVector, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.depth = depth;
            this.length = length;
            this.eccentricVector = eccentricVector;
            this.location = location;
            this.direction = direction;
            this.shellThickness = 0;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // && binds tighter than ||, so the result is empty when both diameters are within the
            // tolerance, or when the length is that small in either sign. A single near-zero
            // diameter still goes on to be drawn.
            if (topDiameter <= Constants.ThicknessTolerance && bottomDiameter <= Constants.ThicknessTolerance || Math.Abs(length) <= Constants.ThicknessTolerance)
            {
                return elements;
            }

            try
            {
                // The surface is built around the origin. All placement is left to the final
                // TranslateElement call.
                DPoint3d pos = DPoint3d.Zero;


                BMGatheredElement gEle = bmApp.CreateGatheredElement();
                BMechEndData endDataBig = new BMechEndData();
                endDataBig.Width = topDiameter;
                endDataBig.Depth = depth;
                endDataBig.Shape = BMdEndShape.Cylndrl;
                BMechEndData endDataMedium = new BMechEndData();
                endDataMedium.Width = bottomDiameter;
                endDataMedium.Depth = depth;
                endDataMedium.Shape = BMdEndShape.Cylndrl;
                gEle.Cursor.Initialize();
                gEle.Cursor.Location = pos;

                // One surface runs from the topDiameter profile to the bottomDiameter profile over
                // length, shifted by eccentricVector and thickened by shellThickness.
                gEle.AddSurface(endDataBig, endDataMedium, eccentricVector, BMdGraphicsType.NormalElement, BMdComponentType.Duct, length, this.shellThickness);
                elements.Add(gEle.Create());
            }
            catch (Exception)
            {
                throw;
            }

            // The early empty-list return above never reaches this placement step.
            return bmApp.TranslateElement(elements, direction, location);
        }
    }
}
