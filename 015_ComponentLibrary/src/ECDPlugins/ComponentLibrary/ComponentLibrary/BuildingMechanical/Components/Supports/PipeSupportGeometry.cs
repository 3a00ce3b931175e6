/*
 * Provides primitive solids for supports: an abstract base holding an application handle, a
 * location and a direction, plus cylinder, solid-cylinder and rectangular-plate builders. Each
 * builder makes its geometry at the local origin and then passes the element list to
 * TranslateElement with the stored direction and location. Callers therefore position a shape only
 * through those two values. Constructor overloads chain to the fullest one, filling in defaults:
 * zero location, UnitY direction, equal end diameters and a scalar eccentric offset turned into a
 * Z vector. Plate builds its box from six four-point faces rather than one solid call.
 */
using System;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    /// <summary>
    /// bmApp is not set here; each concrete constructor creates its own BMApplication, and
    /// Create3DElements relies on it.
    /// </summary>
    public abstract class PipeSupportGeometry
    {
        protected BMApplication bmApp;
        protected DPoint3d location;
        protected DVector3d direction;

        public abstract List<ElementHolder> Create3DElements();

        public DPoint3d Location
        {
            get { return location; }
        }

        public DVector3d Direction
        {
            get { return direction; }

        }
    }

    public class Cylindrical : PipeSupportGeometry
    {
        public double topDiameter;
        public double bottomDiameter;
        public double length;
        /// <summary>
        /// Passed unchanged to AddSurface or AddSolid. The scalar-offset constructors build it as
        /// (0, 0, offset).
        /// </summary>
        public DPoint3d eccentricVector;

        /// <summary>
        /// One diameter is used for both ends. Location is zero, and the next overload supplies
        /// UnitY as the direction.
        /// </summary>
        public Cylindrical(double diameter, double length, double eccentricOffSet) : this(diameter, diameter, length, eccentricOffSet, DPoint3d.Zero)
        { }

        public Cylindrical(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location) : this(topDiameter, bottomDiameter, length, eccentricOffSet, location, DVector3d.UnitY)
        { }

        /// <summary>
        /// Turns the scalar offset into the vector (0, 0, eccentricOffSet) before reaching the full
        /// constructor.
        /// </summary>
        public Cylindrical(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location, DVector3d direction) : this(topDiameter, bottomDiameter, length, DPoint3d.FromXYZ(0, 0, eccentricOffSet), location, direction)
        { }

        public Cylindrical(double topDiameter, double bottomDiameter, double length, DPoint3d eccentricVector, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length = length;
            this.eccentricVector = eccentricVector;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            try
            {
                // Geometry is built at the origin. The real placement is applied only by
                // TranslateElement at the end.
                DPoint3d loc = DPoint3d.Zero;

                BMGatheredElement element = bmApp.CreateGatheredElement();

                BMechEndData top = new BMechEndData();
                BMechEndData bottom = new BMechEndData();

                top.Width = topDiameter;
                // Setting Depth equal to Width with a circular shape gives each end a circle of
                // the given diameter.
                top.Depth = top.Width;
                top.Shape = BMdEndShape.CIRCULAR;

                bottom.Width = bottomDiameter;
                bottom.Depth = bottom.Width;
                bottom.Shape = BMdEndShape.CIRCULAR;

                element.Cursor.Initialize();
                element.Cursor.Location = loc;
                // Cylindrical adds a surface here, while SolidCylinder adds a solid. Both use
                // graphics type SOLID and component type PIPE.
                element.AddSurface(top, bottom, eccentricVector, BMdGraphicsType.SOLID, BMdComponentType.PIPE, length);
                elementList.Add(element.Create());
            }
            catch (Exception)
            {
            }
            // This runs even after a caught exception, so a failed build returns the translated,
            // possibly empty, list.
            return bmApp.TranslateElement(elementList, direction, location);
        }
    }

    /// <summary>
    /// SolidCylinder's constructors only forward to Cylindrical. It differs only in building its
    /// geometry with AddSolid.
    /// </summary>
    public class SolidCylinder : Cylindrical
    {
        public SolidCylinder(double diameter, double length, double eccentricOffSet) : base(diameter, length, eccentricOffSet)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location) : base(topDiameter, bottomDiameter, length, eccentricOffSet, location)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location, DVector3d direction) : base(topDiameter, bottomDiameter, length, eccentricOffSet, location, direction)
        { }

        public SolidCylinder(double topDiameter, double bottomDiameter, double length, DPoint3d eccentricVector, DPoint3d location, DVector3d direction) : base(topDiameter, bottomDiameter, length,
          eccentricVector, location, direction)
        { }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            try
            {
                DPoint3d loc = DPoint3d.Zero;

                BMGatheredElement element = bmApp.CreateGatheredElement();

                BMechEndData top = new BMechEndData();
                BMechEndData bottom = new BMechEndData();

                top.Width = topDiameter;
                top.Depth = top.Width;
                top.Shape = BMdEndShape.CIRCULAR;

                bottom.Width = bottomDiameter;
                bottom.Depth = bottom.Width;
                bottom.Shape = BMdEndShape.CIRCULAR;

                element.Cursor.Initialize();
                element.Cursor.Location = loc;
                element.AddSolid(top, bottom, eccentricVector, BMdGraphicsType.SOLID, BMdComponentType.PIPE, length);
                elementList.Add(element.Create());
            }
            catch (Exception)
            {
            }
            return bmApp.TranslateElement(elementList, direction, location);
        }
    }

    /// <summary>
    /// Plate builds a box that runs along local X from 0 to length and is centred in Y on breadth
    /// and in Z on height. For example, Plate(20, 10, 4) spans x 0..20, y -5..5 and z -2..2 before
    /// translation.
    /// </summary>
    public class Plate : PipeSupportGeometry
    {
        public double length;
        public double breadth;
        public double height;

        public double eccentricOffSet;

        public Plate(double length, double breadth, double height) : this(length, breadth, height, 0)
        { }

        /// <summary>
        /// Defaults are a zero location and UnitY direction.
        /// </summary>
        public Plate(double length, double breadth, double height, double eccentricOffSet) : this(length, breadth, height, eccentricOffSet, DPoint3d.Zero, DVector3d.UnitY)
        { }

        public Plate(double length, double breadth, double height, double eccentricOffSet, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.length = length;
            this.breadth = breadth;
            this.height = height;
            this.eccentricOffSet = eccentricOffSet;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // The two four-point arrays are refilled for each pair of opposite faces.
            DPoint3d[] startPoint = new DPoint3d[4];
            DPoint3d[] endPoint = new DPoint3d[4];

            // These four points list the corners of the end face at x = 0 in order around the
            // rectangle. The loop copies them to x = length for the opposite end.
            startPoint[0].x = 0;
            startPoint[0].y = -breadth / 2;
            startPoint[0].z = -height / 2;

            startPoint[1].x = 0;
            startPoint[1].y = -breadth / 2;
            startPoint[1].z = height / 2;

            startPoint[2].x = 0;
            startPoint[2].y = breadth / 2;
            startPoint[2].z = height / 2;

            startPoint[3].x = 0;
            startPoint[3].y = breadth / 2;
            startPoint[3].z = -height / 2;
            //Front Plate
            for (int i = 0; i < 4; i++)
            {
                endPoint[i].x = length;
                endPoint[i].y = startPoint[i].y;
                endPoint[i].z = startPoint[i].z;
            }
            ElementHolder element1 = bmApp.CreateShapeElement(endPoint);
            ElementHolder element2 = bmApp.CreateShapeElement(startPoint);

            elementList.Add(element1);
            elementList.Add(element2);

            // This is the top face at z = height/2. The loop drops the same corners to z =
            // -height/2 for the bottom face.
            startPoint[0].x = 0;
            startPoint[0].y = -breadth / 2;
            startPoint[0].z = height / 2;

            startPoint[1].x = length;
            startPoint[1].y = -breadth / 2;
            startPoint[1].z = height / 2;

            startPoint[2].x = length;
            startPoint[2].y = breadth / 2;
            startPoint[2].z = height / 2;

            startPoint[3].x = 0;
            startPoint[3].y = breadth / 2;
            startPoint[3].z = height / 2;
            //Top plate
            for (int i = 0; i < 4; i++)
            {
                endPoint[i].x = startPoint[i].x;
                endPoint[i].y = startPoint[i].y;
                endPoint[i].z = -height / 2;
            }
            ElementHolder element3 = bmApp.CreateShapeElement(endPoint);
            ElementHolder element4 = bmApp.CreateShapeElement(startPoint);

            elementList.Add(element3);
            elementList.Add(element4);

            // This is the side face at y = -breadth/2. The loop moves the same corners to y =
            // breadth/2.
            startPoint[0].x = 0;
            startPoint[0].y = -breadth / 2;
            startPoint[0].z = -height / 2;

            startPoint[1].x = length;
            startPoint[1].y = -breadth / 2;
            startPoint[1].z = -height / 2;

            startPoint[2].x = length;
            startPoint[2].y = -breadth / 2;
            startPoint[2].z = height / 2;

            startPoint[3].x = 0;
            startPoint[3].y = -breadth / 2;
            startPoint[3].z = height / 2;
            //Side plate
            for (int i = 0; i < 4; i++)
            {
                endPoint[i].x = startPoint[i].x;
                endPoint[i].y = breadth / 2;
                endPoint[i].z = startPoint[i].z;
            }
            ElementHolder elementSideBreadth = bmApp.CreateShapeElement(endPoint);
            ElementHolder elementSideHeight = bmApp.CreateShapeElement(startPoint);

            elementList.Add(elementSideBreadth);
            elementList.Add(elementSideHeight);

            // All six faces are moved together by the stored direction and location.
            return bmApp.TranslateElement(elementList, direction, location);
        }
    }
}
