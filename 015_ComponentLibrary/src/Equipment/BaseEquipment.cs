using System;
using System.Collections.Generic;
using System.Linq;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Application;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Abstract class for equipment items
    /// </summary>
    public abstract class BaseEquipment : IBMechComponent
    {
        #region Protected data

        // business model object accessor
        protected IBMECObject _bmECObject;
        /// <summary>
        /// Returned as-is by Ports, so changes a caller makes to that list change this component's
        /// ports.
        /// </summary>
        protected List<Port> _fluidPorts;

        protected bool _initialized;
        protected ushort _discipline; // currently only piping is supported

        // Element holders
        protected BMApplication _app;

        protected double diameter;
        protected double insulationThickness;

        /// <summary>
        /// Returned as-is by the virtual PlacementPoints property; overrides may ignore this field.
        /// </summary>
        protected List<PlacementPoint> _placementPoints; // for placement

        // these are used to calculation insulation parameters
        protected OPMCommon.Equipment.DatumStructure EquipDatum;

        #endregion


        #region Public methods 
        /// <summary>
        /// Abstract method to create graphics
        /// </summary>
        /// <returns></returns>
        public abstract List<ElementHolder> Create3DElements();

        public abstract void Setup();

        /// <summary>
        /// Helper functions
        /// </summary>

        public void MarkAsInsulation(List<ElementHolder> graphics)
        {
            // A null list throws; an empty list does nothing. Every entry is marked, so pass only
            // the insulation elements.
            foreach (ElementHolder g in graphics)
            {
                g.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
        }

        /// <summary>
        /// Entries before startPos keep their graphics type. A startPos at or past Count does
        /// nothing; a negative startPos throws on the first index.
        /// </summary>
        public void MarkAsModel(List<ElementHolder> graphics, int startPos = 0)
        {
            for (int g = startPos; g < graphics.Count; g++)
            {
                graphics[g].SetGraphicsType(BMdGraphicsType.Model, false);
            }
        }

          #endregion
        
        #region IBMechComponent Members
        /// <summary>
        /// Provides access to the Business Model Object
        /// </summary>
        public IBMECObject BMECObject
        {
            get
            {
                return _bmECObject;
            }
            set
            {
                _bmECObject = value;
            }
        }
        /// <summary>
        /// Not to be Implemented in Fabrication
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> CreateDimensions()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<ElementHolder> CreateKeyPoints()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Provides access to the discipline
        /// </summary>
        public ushort Discipline
        {
            get
            {
                return _discipline;
            }
            set
            {
                _discipline = value;
            }
        }
        /// <summary>
        /// Not to be implemented in Fabrication
        /// </summary>
        public List<BMechEndData> EndDataCollection
        {
            get
            {
                // A new empty list is built on every read, so items added to the result are lost.
                return new List<BMechEndData>();
            }
        }

        /// <summary>
        /// Not to be implemented in Fabrication
        /// </summary>
        /// <returns></returns>
        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        /// <summary>
        /// Not to be implemented in Fabrication
        /// </summary>
        /// <returns></returns>
        public bool IsFlowBreak()
        {
            return false;
        }
        /// <summary>
        /// Provides read access to the fluid ports
        /// </summary>
        public List<Port> Ports
        {
            get
            {
                return _fluidPorts;
            }
        }

        public virtual List<PlacementPoint> PlacementPoints
        {
            get
            {
                return _placementPoints;
            }
        }
        #endregion


        #region Helper Methods

        /// <summary>
        /// Returns the value of property specified by propertyName as a string
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="reportMissing"></param>
        /// <returns></returns>
        public string GetPropertyAsString(string propertyName, bool reportMissing)
        {
            // Needs _bmECObject to be set first. A missing property and a null value both give "",
            // so only the message shown when reportMissing is true tells them apart.
            IECPropertyValue v1 = _bmECObject.Instance.FindPropertyValue(propertyName, true, true, true);
            if (null == v1)
            {
                if (reportMissing) Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage("No property " + propertyName, null, false);
                return "";
            }
            if (!v1.IsNull)
            {
                return v1.StringValue;
            }
            return "";
        }

        /// <summary>
        /// Returns the value of property specified by propertyName as a double
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="reportMissing"></param>
        /// <returns></returns>
        public double GetPropertyAsDouble(string propertyName, bool reportMissing)
        {
            // A missing or null property gives 0.0, which cannot be told apart from a stored zero.
            IECPropertyValue v1 = _bmECObject.Instance.FindPropertyValue(propertyName, true, true, true);
            if (null == v1)
            {
                if (reportMissing) Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage("No property " + propertyName, null, false);
                return 0.0;
            }
            if (!v1.IsNull)
            {
                return v1.DoubleValue;
            }
            return 0.0;
        }

        /// <summary>
        /// A missing or null property gives 0, which cannot be told apart from a stored zero.
        /// </summary>
        public int GetPropertyAsInt(string propertyName, bool reportMissing)
        {
            IECPropertyValue v1 = _bmECObject.Instance.FindPropertyValue(propertyName, true, true, true);
            if (null == v1)
            {
                if (reportMissing) Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage("No property " + propertyName, null, false);
                return 0;
            }
            if (!v1.IsNull)
            {
                return v1.IntValue;
            }
            return 0;
        }


        /// <summary>
        /// Returns false only when the property is missing. The value is written even if the
        /// property currently holds null.
        /// </summary>
        public bool SetPropertyAsDouble(string propertyName, double value, bool reportMissing)
        {
            IECPropertyValue v1 = _bmECObject.Instance.FindPropertyValue(propertyName, true, true, true);
            if (null == v1)
            {
                if (reportMissing) Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage("No property " + propertyName, null, false);
                return false;
            }
            v1.DoubleValue = value;
            return true;
        }

        public bool SetPropertyAsInt(string propertyName, int value, bool reportMissing)
        {
            IECPropertyValue v1 = _bmECObject.Instance.FindPropertyValue(propertyName, true, true, true);
            if (null == v1)
            {
                if (reportMissing) Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage("No property " + propertyName, null, false);
                return false;
            }
            v1.IntValue = value;
            return true;
        }

        #endregion

        /// <summary>
        /// Default for equipment without a conversion; overrides return true on success.
        /// </summary>
        public virtual bool Convert()
        {
            return false;
        }

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }

        /// <summary>
        /// Function to approximate insulation parameters for a cone with a truncated top
        /// </summary>
        /// <param name="extraLength"></param>
        /// <param name="outRadius"></param>
        /// <param name="height"></param>
        /// <param name="radiusIntersection"></param>
        /// <param name="otherRadius"></param>
        /// <param name="thickness"></param>
        public void truncatedConeInsulationValues(out double extraLength, out double outRadius, double height, double radiusIntersection, double otherRadius, double thickness)
        {
            // calculate the radius at the point that the radius intersection happens
            double dr = otherRadius - radiusIntersection; // find the difference
            // consider the triangle with the corners:
            //  - the top of the insulation
            //  - the end of the extra length; i.e. the bottom of the cylinder
            //  - a point on a line projected from the top of the insulation and parallel to the change in radius over the height
            // the included angle of this triangle is '?dr|height' - the divison between dr and height is mentioned as it is not commutative.
            // the opposite side is the thickness and the angle of the triangle that is known is the right angle at the point on the parallel line
            // the extraLength is the adjacent side in this triangle
            double den = thickness * dr / (2.0 * height);
            // height must not be zero, or den and r become infinite or NaN. Example: height 10,
            // radiusIntersection 2, otherRadius 4, thickness 1 gives dr 2, den 0.1, hyp 1.005, h
            // 9, r 3.8, so outRadius is 4.805 and extraLength is 0.1.
            double hyp = Math.Sqrt((thickness * thickness) + (den * den));
            // the hypotenuse is the radius that intersects the pipe that is defined and the centre of the pipe before the reducer
            // the height is the full height of the outer surface of the insulation
            double h = height - thickness;
            // r is the radius at the point where it intersects with the hypotenuse of the triangle
            double r = radiusIntersection + dr * h / height;
            outRadius = r + hyp;
            extraLength = den;
        }

        /// <summary>
        /// Example: height 1, radius 1, thickness 1 gives lgAngle pi/4, thickRadKnuckle 1.414 and
        /// thickRad2 0.414, so calc1 is 2.0 and calc2 is 0.414. As radius nears zero, the cosine
        /// nears zero and thickRadKnuckle grows without bound.
        /// </summary>
        public void coneInsulationValues(out double calc1, out double calc2, double height, double radius, double thickness)
        {
            // calculate the future angle and normal at the intersection of the bottom radius and the future cone

            // setup cone
            // calculate large Angle
            double lgAngle = (double)Math.Atan2(height, radius);

            // setup thickness adjustments
            double thickCos = (double)Math.Cos(lgAngle);
            double thickRadKnuckle = thickness / thickCos;

            double thickAng2 = (Math.PI / 2 - lgAngle) / 2; //  angle from center of knuckle to bottom of thickness
            double thickRad2 = thickness * Math.Tan(thickAng2);

            calc1 = thickRadKnuckle + height - thickRad2;
            calc2 = thickRad2;
        }

    }

}
