/*
 * Displays a direction angle held as a double in the model's direction format and parses edited
 * text back, and also acts as the value formatter for that property. The two string conversions
 * find the model from the property's instance and return null when there is none. Before
 * converting units to or from radians, they make sure units are initialized. The formatter methods
 * pass format controls, mode changes, DWG format strings, editor instances and persistence on to
 * DirectionFormatProvider, BaseFormatProvider and PropertyFormatter; the class keeps no state of
 * its own.
 */
using System;
using System.Globalization;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;

namespace Bentley.Properties
{
    /// <summary>
    /// Shows a direction angle (radians) in the model's direction format (conventional, azimuth, bearing) and reads it back.
    /// </summary>
    class DirectionAngleTypeConverter : ECCustomFormatTypeConverter, ECObjects.Expressions.IECPropertyValueFormatter
    {
        public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            // Only a double is formatted; any other value falls through to the string path below.
            if (value is double)
            {
                ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
                // Without a model there is no direction format to apply, so the pane gets null
                // rather than text.
                if (null == mr)
                    return null;
                double radians = (double)value;
                ECObjects.Units.UnitInitialization.Initialize();
                // The same call with false is made in ConvertFromString after parsing.
                PropertyManager.ConvertECUnits(Units.Core.StandardUnits.RADIAN, propVal, ref radians, true);
                return CoordinateFormatter.DirectionAngleToString(radians, null, false, mr);
            }
            // A string passes through unchanged; any other non-double becomes null.
            return value as string;
        }

        public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == mr)
                return null;
            double angle;
            // A nonzero status means the text did not parse as a direction, and the edit is
            // rejected by throwing.
            if (0 != CoordinateFormatter.DirectionAngleFromString(out angle, value, mr))
                throw new NotSupportedException();
            // Units must be initialized before ConvertECUnits, just as in ConvertToString.
            ECObjects.Units.UnitInitialization.Initialize();
            PropertyManager.ConvertECUnits(Units.Core.StandardUnits.RADIAN, propVal, ref angle, false);
            return angle;
        }

        public ECObjects.Instance.IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return DirectionFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public string GetFormattedString(ECObjects.Instance.IECPropertyValue propVal, ECObjects.Instance.IECInstance formatControl)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propVal.Instance);
            // A property with no value shows as an empty string instead of a formatted angle.
            if (null == propVal.NativeValue)
                return String.Empty;
            // The native value is expected to be a boxed double; any other type fails this cast.
            double radians = (double)propVal.NativeValue;
            return DirectionFormatProvider.GetFormattedString(radians, formatControl, model);
        }

        public ECObjects.Instance.IECInstance ConvertFormatControlToMode(int mode, ECObjects.Instance.IECInstance formatControl)
        {
            return DirectionFormatProvider.ConvertFormatControlToMode(mode, formatControl);
        }

        public string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, ECObjects.Schema.IECProperty property, ECObjects.Instance.IECInstance formatControl)
        {
            return DirectionFormatProvider.GetDWGFormatString(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        public ECObjects.Instance.IECInstance ConvertToEditorFormatInstance(ECObjects.Instance.IECInstance instanceWithNullPropertyValues)
        {
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public ECObjects.Instance.IECInstance ConvertFromEditorFormatInstance(ECObjects.Instance.IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public void HandleFormatPropertyValueChanged(out bool refresh, ECObjects.Instance.IECPropertyValue changedProperty)
        {
            // A change to a format property never asks the editor to refresh.
            refresh = false;
        }

        public byte[] CreatePersistentFromFormatInstance(ECObjects.Instance.IECInstance formatControl)
        {
            // Paired with CreateFormatInstanceFromPersistent, which rebuilds a format instance
            // from these bytes.
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public ECObjects.Instance.IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
        }
    }
}
