using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using BD = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public abstract class EquipmentGeometry
    {
        #region Public methods

        /// <summary>
        /// Creates the graphics for this piece of geometry
        /// </summary>
        /// <returns></returns>
        public abstract List<ElementHolder> Create3DElements();

        #endregion Public methods

        #region Public properties

        public DPoint3d Location
        {
            get { return location; }
        }

        public DVector3d Direction
        {
            get { return direction; }
        }

        #endregion Public properties

        #region Protected data

        // to create graphics
        protected BMApplication bmApp;

        // location & direction in active coordinates
        protected DPoint3d location; 
        protected DVector3d direction;

        #endregion Protected data
    }

    public class Cylindrical : EquipmentGeometry
    {
        #region Constructors

        /// <summary>
        /// The same diameter is used at both ends. Through the chained constructors, this has zero
        /// eccentricity, the origin as location, and +Y as direction.
        /// </summary>
        public Cylindrical(double diameter, double length, double eccentricOffSet)
            : this(diameter, diameter, length, eccentricOffSet, DPoint3d.Zero)
        {
        }

        // 2 diameters with EccentricOffset at given location
        public Cylindrical(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location)
            : this(topDiameter, bottomDiameter, length, eccentricOffSet, location, DVector3d.UnitY)
        {
            shellThickness = 0;
        }

        // 2 diameters with EccentricOffset at given location with given direction
        public Cylindrical(double topDiameter, double bottomDiameter, double length, double eccentricOffSet, DPoint3d location, DVector3d direction)
            : this(topDiameter, bottomDiameter, length, DPoint3d.FromXYZ(0, 0, eccentricOffSet), location, direction)
        {
            shellThickness = 0;
        }

        /// <summary>
        /// The only constructor that sets a non-zero shellThickness, which is passed to AddSurface.
        /// </summary>
        public Cylindrical(double topDiameter, double bottomDiameter, double length, DPoint3d eccentricVector, DPoint3d location, DVector3d direction, double shellThickness)
        {
            bmApp = new BMApplication();
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length = length;
            this.eccentricVector = eccentricVector;
            this.location = location;
            this.direction = direction;
            this.shellThickness = shellThickness;
        }

        public Cylindrical(double topDiameter, double bottomDiameter, double length, DPoint3d eccentricVector, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length = length;
            this.eccentricVector = eccentricVector;
            this.location = location;
            this.direction = direction;
            this.shellThickness = 0;
        }

        #endregion Constructors

        #region Public Methods
        public List<ElementHolder> CreateSimpleCylinderElements(bool solid)
        {
            // Only a straight, centred cylinder qualifies. The comparison is exact with no
            // tolerance, so any difference sends the caller on to the cone path.
            if ((topDiameter != bottomDiameter) || eccentricVector.X != 0 || eccentricVector.Y != 0 || eccentricVector.Z != 0)
            {
                return null;
            }

            List<ElementHolder> results = new List<ElementHolder>();

            // this could be a solid or hollow cylinder with an reducer that is actually a cone if the two diameters are different
            // If top and bottom diameters are different we send back null, since this method is only to create cylinders
            BMGatheredElement bmElem = bmApp.CreateGatheredElement();

            // Built directly at location and direction, unlike the surface path, which is
            // translated afterwards.
            bmElem.AddCylinder(this.topDiameter, this.length, this.location, this.direction, solid, BMdGraphicsType.Model, BMdComponentType.BMECOMPONENTS_Custom);

            ElementHolder element = bmElem.Create();
            if (element != null)
                results.Add(element);

            return results;
        }

        public List<ElementHolder> CreateSimpleEccentricConeElements(bool solid)
        {
            List<ElementHolder> results = new List<ElementHolder>();

            // this could be a solid or hollow cone with an offset reducer that is actually a cone if the two diameters are different
            BMGatheredElement bmElem = bmApp.CreateGatheredElement();

            // Calculate start and end
            DPoint3d start = this.location;
            DPoint3d end = start; // start and end are value types, so this does a copy
            // end = location + direction * length + eccentricVector. Example: location at the
            // origin, direction (1,0,0), length 100 and offset (0,0,10) give (100,0,10). The axis
            // length equals length only if direction is a unit vector.
            end.x = end.x + (this.direction.x * this.length + this.eccentricVector.x);
            end.y = end.y + (this.direction.y * this.length + this.eccentricVector.y);
            end.z = end.z + (this.direction.z * this.length + this.eccentricVector.z);

            // should check to see if a cylinder here if the eccentric vector has a length of  zero
            //  however surely that can't happen by this point in the code?
            bmElem.AddEccentricCone(this.bottomDiameter, this.topDiameter, this.location, end, this.direction, solid, BMdGraphicsType.Model, BMdComponentType.BMECOMPONENTS_Custom);

            // Returns a list, which may be empty, and never null.
            ElementHolder element = bmElem.Create();
            if (element != null)
                results.Add(element);

            return results;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = null;
            // Returns null rather than an empty list when both diameters or the length are within
            // tolerance of zero. One zero diameter alone still draws.
            if  ((topDiameter <= Constants.ThicknessTolerance && bottomDiameter <= Constants.ThicknessTolerance) ||
                (Math.Abs(length) <= Constants.ThicknessTolerance))
            {
                return elements;
            }
            try
            {
                elements = CreateSimpleCylinderElements(false);
                if (elements != null) return elements;

                elements = CreateSimpleEccentricConeElements(false);
                if (elements != null) return elements;

                elements = new List<ElementHolder>();
                // Kept at the origin; TranslateElement moves the result into place at the end.
                DPoint3d pt = DPoint3d.Zero;
                BMGatheredElement element = bmApp.CreateGatheredElement();

                BMechEndData endData = new BMechEndData();
                BMechEndData endData1 = new BMechEndData();

                // Round ends whose width and depth both equal the end diameter.
                endData.Width = topDiameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.BMMETALSHAPES_Round;

                endData1.Width = bottomDiameter; ;
                endData1.Depth = endData1.Width;
                endData1.Shape = BMdEndShape.BMMETALSHAPES_Round;

                element.Cursor.Initialize();

                element.Cursor.Location = pt;
                
                element.AddSurface(endData, endData1, eccentricVector, BMdGraphicsType.Model,
                    BMdComponentType.BMECOMPONENTS_Surface, this.length,this.shellThickness);


                ElementHolder eh = element.Create();
                if (eh != null)
                    elements.Add(eh);
            }
            catch (Exception)
            {
                throw;
            }
            // we know that these graphics are constructed at the origin
            return bmApp.TranslateElement(elements, direction, location);
        }

        #endregion Public Methods

        #region Protected data

        // parameters of the cylinder
        public double topDiameter;
        /// <summary>
        /// Public fields that are read on every Create3DElements call, so changing them after
        /// construction changes the next result.
        /// </summary>
        public double bottomDiameter;
        public double length;

        public DPoint3d eccentricVector;
        public double shellThickness;

        #endregion Protected data
    }
}
