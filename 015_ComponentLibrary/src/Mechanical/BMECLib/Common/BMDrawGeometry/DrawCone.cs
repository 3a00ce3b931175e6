/////////////////////////////////////////////////////////////////////////////////////////////+
// BMECLib
// Common
// BMDrawGeometry
// DrawCone.cs
// $Revision: 7.12$
/////////////////////////////////////////////////////////////////////////////////////////////+


using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using System.IO;

#pragma warning disable 1591

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Draws one round truncated cone or cylinder at a location. The cursor is rotated about a
    /// given axis before the surface is swept.
    /// </summary>
    public class DrawCone : BaseGeometry
    {
        protected BMdCursorDirection cursorDirection;
        /// <summary>
        /// Defaults to the origin when the parameterless constructor is used.
        /// </summary>
        protected DPoint3d location = DPoint3d.FromXYZ(0, 0, 0);
        protected double startDiameter;
        protected double endDiameter;
        protected double length;
        /// <summary>
        /// In degrees. Create3DElements converts it to radians before rotating the cursor.
        /// </summary>
        protected double angle;

        /// <summary>
        /// Constructor
        /// </summary>
        public DrawCone()
        {

        }

        /// <summary>
        /// Equal start and end diameters give a plain cylinder.
        /// </summary>
        public DrawCone(DPoint3d location, double startDiameter, double endDiameter, double length, double angle, BMdCursorDirection cursorDirection)
        {
            this.startDiameter = startDiameter;
            this.endDiameter = endDiameter;
            this.angle = angle;
            this.length = length;
            this.cursorDirection = cursorDirection;
            this.location = location;
        }

        /// <summary>
        /// Builds two round profiles with width and depth equal to their diameters, places the
        /// cursor at location, rotates it, and sweeps one surface of the given length. Exceptions
        /// are swallowed and an empty list is returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> holders = new List<ElementHolder>();
            try
            {

                 BMechEndData shape1Data = new BMechEndData();
                BMechEndData shape2Data = new BMechEndData();
                	shape1Data.Shape = BMdEndShape.Round;
                    shape1Data.Depth = startDiameter;
                    shape1Data.Width = startDiameter;
                    shape2Data.Shape = BMdEndShape.Round;
                    shape2Data.Depth = endDiameter;
                    shape2Data.Width = endDiameter;

                    BMGatheredElement ele = bmApp.CreateGatheredElement();
                    // The cursor is reset before location and rotation are applied, so nothing
                    // left from earlier use carries over.
                    ele.Cursor.Initialize();
                    ele.Cursor.Location = location;
                    // The rotation is about the chosen cursor axis. For example, 90 becomes π/2
                    // radians.
                    ele.Cursor.Rotate(cursorDirection, Angle.DegreesToRadians(angle));
                    ele.AddSurface(shape1Data, shape2Data, DPoint3d.Zero, BMdGraphicsType.Default, BMdComponentType.Whole, length);
                    ElementHolder mainEndHolder = ele.Create();
                    // A failed create adds nothing, so the list can come back empty.
                    if (mainEndHolder != null)
                    {
                        holders.Add(mainEndHolder);
                    }
            }
            catch (Exception)
            { }
            return holders;
        }
    }
}
