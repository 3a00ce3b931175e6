using System;
using System.ComponentModel.Design;
using Bentley.UI;
using Bentley.Interop;
using Bentley.MicroStation;

using Bentley.Internal;
using System.Windows.Forms;
    
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Units;
using Bentley.Geometry;
using Bentley.Internal.MicroStation;

using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
    {
    #region CoordinatesTypeConverter

    /// <summary>
    /// This is the converter for the coordinate classes. It is currently not used for display, only
    /// for the expression evaluator. 
    /// </summary> 
    internal class CoordinatesTypeConverter : ECCustomFormatTypeConverter, IECPropertyValueFormatter
        {
        /// <summary>
        /// Return the string corresponding to one component of a coordinate.
        /// This method is not currently used.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="coordinateIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
            {
            // Chain: property units to meters to UORs, then formatted against the model. Example:
            // 2500 in a millimetre property becomes 2.5 m; at 10000 UORs per meter that is 25000
            // UORs.
            if (value is double)
                {
                double dvalue = (double)value;
                // The disconnect value is tested before any unit conversion, so it is shown as the
                // disconnect string instead of being scaled as a real coordinate.
                if (PropertyManager.IsDisconnect (dvalue))
                    return PropertyManager.Instance.DisconnectString;
                ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propVal.Instance, true);
                // Without a model reference there is no UOR scale, and the result is null.
                if (modelRef == null)
                    return null;

                // The unit system is initialized before the unit conversion that depends on it.
                // This runs on every call.
                Bentley.ECObjects.Units.UnitInitialization.Initialize();
                // convert the units of the double value from the ECProperty units to meters
                PropertyManager.ConvertECUnits (Bentley.Units.Core.StandardUnits.METRE, propVal, ref dvalue, true);
                // create a unitless coordinate using MU per meter from the referencing model
                dvalue *= modelRef.UORsPerMeter;
                return CoordinateFormatter.CoordinateToString(dvalue, modelRef, coordinateIndex, true);
                }
            else if (value is string)
                {
                // Strings pass through unchanged; any type other than double or string yields
                // null.
                return (string)value;
                }
            else
                return null;
            }// end ConvertToString

        /// <summary>
        /// Convert a string into one component of an xy vector.
        /// This method is not yet being used.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="coordinateIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, string value)
            {
            // Inverse of ConvertToString: text to UORs, then meters, then property units. Example:
            // text that parses to 25000 UORs at 10000 UORs per meter gives 2.5 m, stored as 2500
            // in a millimetre property.
            ModelReference modelRef = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == modelRef)
                return null;

            double coordinateAsDouble;
            // create a unitless coordinate using MU per meter from the referencing model
            if (0 == CoordinateFormatter.CoordinateFromString(out coordinateAsDouble, value, modelRef, coordinateIndex, true))
                {
                // convert from MU to meters
                double coordinateAsDoubleInMeters = coordinateAsDouble / modelRef.UORsPerMeter;
                // convert from meters to the units of the ECProperty.
                Bentley.ECObjects.Units.UnitInitialization.Initialize();
                // Passes false where ConvertToString passes true, converting in the
                // meters-to-property direction.
                PropertyManager.ConvertECUnits(Bentley.Units.Core.StandardUnits.METRE, propVal, ref coordinateAsDoubleInMeters, false);
                return coordinateAsDoubleInMeters;
                }
            
            // Unparseable text throws. Null is returned only when there is no model reference.
            throw new System.NotSupportedException();

            }// end ConvertFromString


        #region IECPropertyValueFormatter Members

        /// <summary>
        /// Returns an IECInstance that defines the formatting options.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public IECInstance GetFormatControl(int mode, bool initializeAll)
            {
            return CoordinatePointFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
            }

        /// <summary>
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
            {
            return CoordinatePointFormatProvider.GetFormattedString(propertyValue, formatControl);
            }


        /// <summary>
        /// Returns a value to be used to create an expression operand node.
        /// Coordinates are like UORDistances in that they are defined with respect to the active model.
        /// The expression editor deals with values relative to the active model, so a Coordinate value 
        /// entered by the user must be converted into UORs.
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
            {
            // The value must be a DPoint3d or the cast throws. Factor = UORsPerMasterUnit /
            // UORsPerMeter; with 10 and 10000 it is 0.001, so x = 2500 becomes 2.5. With no model
            // the point is returned unscaled.
            DPoint3d point = (DPoint3d)value;
            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propertyValue.Instance);
            if (null == modelRef)
                return point;
            double scaleFactor = modelRef.UORsPerMasterUnit / modelRef.UORsPerMeter;
            point.x = point.x * scaleFactor;
            point.y = point.y * scaleFactor;
            point.z = point.z * scaleFactor;
            return point;
            }

        /// <summary>
        /// Returns a value to be used to create an expression operand node.
        /// Coordinates are like UORDistances in that they are defined with respect to the active model.
        /// The expression editor deals with values relative to the active model, so a Coordinate value 
        /// set using the expression editor must be converted into unit-independent (database) space.
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public object ConvertToExpressionType(IECPropertyValue propertyValue)
            {
            // NativeValue must hold a DPoint3d. Dividing by the same factor as
            // ConvertFromExpressionType makes the two methods inverses: 2.5 becomes 2500 again.
            DPoint3d point = (DPoint3d)(Object)propertyValue.NativeValue;
            ModelReference modelRef = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == modelRef)
                return point;
            double scaleFactor = modelRef.UORsPerMasterUnit / modelRef.UORsPerMeter;
            point.x = point.x / scaleFactor;
            point.y = point.y / scaleFactor;
            point.z = point.z / scaleFactor;
            return point;
            }

        /// <summary>
        /// The context is the instance's model reference and may be null.
        /// </summary>
        public object GetValueContext(IECPropertyValue propertyValue)
            {
            return PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            }

        /// <summary>
        /// Allows for more efficient persisting of the single instance chosen by the user as the format for a
        /// property. This persistent byte array must be stored in your element and then retrieved and later turned
        /// into an instance again.
        /// </summary>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
            {
            // DWG format controls are persisted as they are. Others are cloned first so that
            // preprocessing the Master and Secondary units leaves the caller's instance untouched.
            // A null control skips both steps.
            if (null != formatControl 
                    && formatControl.ClassDefinition != CoordinatePointFormatProvider.GetDWGFormatControllerClassInternal())
                {
                // call preprocess on a clone of formatControl since we don't want to change the original
                formatControl = (IECInstance)((ICloneable)formatControl).Clone();
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "Master");
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "Secondary");
                }

            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
            }

        public IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
            {
            // Post-processing is skipped for the DWG class, matching the preprocessing skipped in
            // CreatePersistentFromFormatInstance; the two must stay symmetric.
            IECInstance inst = PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
            if (inst.ClassDefinition != CoordinatePointFormatProvider.GetDWGFormatControllerClassInternal())
                {
                BaseFormatProvider.PostProcessDeserializedUnits(inst, "Master");
                BaseFormatProvider.PostProcessDeserializedUnits(inst, "Secondary");
                }

            return inst; 
            }

        public string CreateStringFromFormatInstance(IECInstance formatControl)
            {
            return PropertyFormatter.CreateStringFromFormatInstance(formatControl);
            }

        public IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
            {
            return PropertyFormatter.CreateFormatInstanceFromString(serializedFormatControl);
            }
        #endregion

        /// <summary>
        /// Converts a format control to a new format control, but only when mode is a valid display mode for coordinate points
        /// </summary>
        /// <param name="mode">one of the display modes for coordinate points (DWG mode is *not* handled here)</param>
        /// <param name="formatControl">a Master/Secondary/Fractional coordinate point format control</param>
        /// <returns>a coordinate point format control in the requested mode</returns>
        /// <remarks>mode is intended to be a BentleyDefaultMode, except for FormattableDouble::eFormatApplied 
        /// which really applies to DistanceFormatProvider instead</remarks>
        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
            {
            return CoordinatePointFormatProvider.ConvertFormatControlToMode (mode, formatControl);
            }

        /// <summary>
        /// Build a dwg format string for the appropriate DWG 
        /// </summary>
        /// <param name="requiredVersionNumber"></param>
        /// <param name="maximumVersionNumber"></param>
        /// <param name="lengthInUors"></param>
        /// <param name="formatControl"></param>
        /// <remarks>formatControl is not the source of every parameter, hence this function's unusual signature</remarks>
        public virtual string GetDWGFormatString (out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
            {
            return CoordinatePointFormatProvider.GetDWGFormatString (out requiredVersionNumber, maximumVersionNumber, formatControl);
            }

        /// <summary>
        /// Converts string, percentage, and unit property values to editor properties values
        /// </summary>
        /// <param name="instanceWithNullPropertyValues">instance with null property values</param>
        /// <returns>instance with valid property values that can be edited by editors</returns>
        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
            {
            return DistanceFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
            }

        /// <summary>
        /// Converts editor property values to native value types
        /// </summary>
        /// <param name="instanceWithoutNullPropertyValues">instance getting changed by an editor</param>
        /// <returns>instance with editor property values turned into string, percentage, and unit based properties</returns>
        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
            {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
            }

        /// <summary>
        /// Handles property value changed events raised by IECPropertyGrid
        /// </summary>
        /// <param name="refresh">true if IECPropertyGrid should refresh</param>
        /// <param name="changedProperty">property value that changed</param>
        /// <remarks>This method will be called only for property values that are part of the format control</remarks>
        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
            {
            // refresh is decided entirely by DistanceFormatProvider.
            DistanceFormatProvider.HandlePropertyValueChanged(out refresh, changedProperty);
            }

        }// end CoordinatesTypeConverter class
    #endregion
    #region UnitlessPointPropertyConverter

    /// <summary>
    /// Formatting for properties that should be presented with new, unitless coordinates
    /// </summary>
    /// <remarks>points are interpreted as points (not vectors)</remarks>
    internal class UnitlessPointPropertyConverter : ECCustomFormatTypeConverter, IECPropertyValueFormatter
        {
        /// <summary>
        /// Reported as the required DWG version alongside the empty format string from
        /// GetDWGFormatString.
        /// </summary>
        private const int DWGVersionR15 = 15;

        /// <summary>
        /// Return the string corresponding to one component of a coordinate.
        /// This method is not currently used.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="componentIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, System.Globalization.CultureInfo culture, object value)
            {
            // Magnitudes below 1e-4 or above 10000, including 0, use the general format with 6
            // significant digits; others use fixed 5 decimals. Examples: 0.00005 gives "5e-05",
            // 12345.678 gives "12345.7", 3.14159265 gives "3.14159". The invariant culture always
            // uses '.', whatever the culture argument.
            if (value is double)
                {
                double dpnt = (double)value;

                if (System.Math.Abs (dpnt) < 1.0e-04 || System.Math.Abs (dpnt) > 10000.0)
                    return string.Format (System.Globalization.NumberFormatInfo.InvariantInfo, "{0,-6:g6}", value);
                else
                    return string.Format (System.Globalization.NumberFormatInfo.InvariantInfo, "{0,-5:f5}", value);
                }
            else if (value is string)
                {
                return (string)value;
                }
            else
                {
                return null;
                }
            }// end ConvertToString
            
        /// <summary>
        /// Convert a string into one component of an xy vector.
        /// This method is not yet being used.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="componentIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, System.Globalization.CultureInfo culture, string value)
            {
            // Plain numeric parse, with no model or unit scaling, unlike CoordinatesTypeConverter.
            return Bentley.ECObjects.ECObjects.StringToDouble (value);
            }

        #region IECPropertyValueFormatter Members

        /// <summary>
        /// Identity in both directions: unitless points need no UOR scaling for expressions.
        /// </summary>
        public virtual object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
            {
            return value;
            }

        public virtual object ConvertToExpressionType(IECPropertyValue propertyValue)
            {
            return propertyValue.NativeValue;
            }

        /// <summary>
        /// No model context is needed for unitless values.
        /// </summary>
        public virtual object GetValueContext(IECPropertyValue propVal)
            {
            return null;
            }

        public virtual byte [] CreatePersistentFromFormatInstance (IECInstance formatControl)
            {
            return PropertyFormatter.CreatePersistentFromFormatInstance (formatControl);
            }

        public virtual IECInstance CreateFormatInstanceFromPersistent (byte [] formatControl)
            {
            return PropertyFormatter.CreateFormatInstanceFromPersistent (formatControl);
            }

        public virtual string CreateStringFromFormatInstance (IECInstance formatControl)
            {
            return PropertyFormatter.CreateStringFromFormatInstance (formatControl);
            }

        public virtual IECInstance CreateFormatInstanceFromString (string serializedFormatControl)
            {
            return PropertyFormatter.CreateFormatInstanceFromString (serializedFormatControl);
            }
        #endregion

        /// <summary>
        /// Converts a format control to a new format control, but only when mode is a valid display mode for unitless point points
        /// </summary>
        /// <param name="mode">one of the display modes for unitless points (DWG mode is *not* handled here)</param>
        /// <param name="formatControl">a master/secondary/fractional  format control</param>
        /// <returns>a unitless format control in the requested mode</returns>
        /// <remarks>mode is intended to be a BentleyDefaultMode</remarks>
        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
            {
            // Unitless points have no display modes to convert between, so the control comes back
            // as given.
            return formatControl;
            }

        /// <summary>
        /// Build a dwg format string for the appropriate DWG 
        /// </summary>
        /// <param name="requiredVersionNumber"></param>
        /// <param name="maximumVersionNumber"></param>
        /// <param name="lengthInUors"></param>
        /// <param name="formatControl"></param>
        /// <remarks>formatControl is not the source of every parameter, hence this function's unusual signature</remarks>
        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
            {
            // Always version 15 with an empty format string, whatever the inputs.
            requiredVersionNumber = DWGVersionR15;
            return "";
            }

        /// <summary>
        /// Converts string, percentage, and unit property values to editor properties values
        /// </summary>
        /// <param name="instanceWithNullPropertyValues">instance with null property values</param>
        /// <returns>instance with valid property values that can be edited by editors</returns>
        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
            {
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
            }

        /// <summary>
        /// Converts editor property values to native value types
        /// </summary>
        /// <param name="instanceWithoutNullPropertyValues">instance getting changed by an editor</param>
        /// <returns>instance with editor property values turned into string, percentage, and unit based properties</returns>
        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
            {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
            }

        /// <summary>
        /// Handles property value changed events raised by IECPropertyGrid
        /// </summary>
        /// <param name="refresh">true if IECPropertyGrid should refresh</param>
        /// <param name="changedProperty">property value that changed</param>
        /// <remarks>This method will be called only for property values that are part of the format control</remarks>
        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
            {
            // Format changes never ask the grid to refresh.
            refresh = false;
            }

        #region IECPropertyValueFormatter Members


        public IECInstance GetFormatControl(int mode, bool initializeAll)
            {
            return UnitlessPointFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
            }

        public string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
            {
            // NativeValue must hold a DPoint3d or the cast throws.
            return UnitlessPointFormatProvider.GetFormattedPoint((DPoint3d)(object)propVal.NativeValue, formatControl);
            }

        #endregion
        }// end UnitlessPointPropertyConverter class
    #endregion
    }//end Bentley.Properties
