/*
 * Provides three display converters for scale and angle values. ScaleTypeConverter prints a plain
 * double with invariant formatting, switching to general notation outside a magnitude band, and
 * parses text back through ECObjects.StringToDouble. NamedScaleTypeConverter works on Scale
 * objects drawn from ScaleEnumerator. It offers them as standard values, shows them by
 * DisplayName, and resolves typed text first by name, then by number, then as a new custom Scale.
 * AngleTypeConverter converts between stored angles and model-formatted text through the element's
 * model reference, and passes values to and from expressions unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Bentley.ECObjects;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;

namespace Bentley.Properties
{
    class ScaleTypeConverter : ECCustomFormatTypeConverter
    {
        public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            if (value is double)
            {
                double scale = (double)value;
                double absScale = Math.Abs(scale);
                // Magnitudes below 0.0001 or above 10000 use general format with six significant
                // digits, so 0.00001 prints as "1E-05 " and 25000 as "25000 ". All other values
                // use five fixed decimals, so 0.5 gives "0.50000". Zero takes the first branch and
                // prints "0" padded to six characters. Both formats are left-aligned and use
                // invariant culture, so the decimal separator is always a period.
                if ((0.0001 > absScale) || (10000 < absScale))
                    return string.Format(NumberFormatInfo.InvariantInfo, "{0,-6:g6}", value);
                else
                    return string.Format(NumberFormatInfo.InvariantInfo, "{0,-5:f5}", value);
            }
            return value as string;
        }

        public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            // Parsing is delegated entirely to ECObjects.StringToDouble; the property, descriptor,
            // index and culture arguments are not used.
            return ECObjects.ECObjects.StringToDouble(value);
        }
    }

    class NamedScaleTypeConverter : SimpleStringListConverterFormatter
    {
        /// <summary>
        /// Each entry is rebuilt as a new Scale from the enumerator's display name and value, so
        /// the returned list holds fresh objects rather than the enumerator's Current instances.
        /// </summary>
        protected override System.Collections.ICollection GetStandardValueMemberArray(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ArrayList list = new ArrayList();
            ScaleEnumerator enumerator = new ScaleEnumerator();
            while (enumerator.MoveNext())
            {
                Scale myScale = enumerator.Current;
                string displayName = myScale.DisplayName;
                double scaleVal = myScale.Value;
                list.Add(new Scale(displayName, ref scaleVal));
            }
            // The enumerator is disposed once every entry has been copied into the list.
            enumerator.Dispose();
            return list;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Any destination type other than string yields an empty string rather than null.
            // Scale objects show their DisplayName and strings pass through unchanged.
            if (destinationType != typeof(string))
                return string.Empty;
            if (value is Scale)
            {
                Scale scl = (Scale)value;
                return scl.DisplayName;
            }
            if (value is string)
                return value;
            return string.Empty;
        }

        /// <summary>
        /// Walks the scales in enumerator order and returns the first whose DisplayName equals
        /// displayName (ordinal ==) or whose Value equals scaleValue exactly, depending on
        /// findByName. Returns null when nothing matches, and disposes the enumerator on both the
        /// early-return path and the fall-through path.
        /// </summary>
        private Scale FindScaleInList(bool findByName, string displayName, double scaleValue)
        {
            bool found = false;
            ScaleEnumerator enumerator = new ScaleEnumerator();
            while (enumerator.MoveNext())
            {
                Scale myScale = enumerator.Current;
                if (findByName)
                    found = (myScale.DisplayName == displayName);
                else
                    found = (myScale.Value == scaleValue);
                if (found)
                {
                    enumerator.Dispose();
                    return myScale;
                }
            }
            enumerator.Dispose();
            return null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The value must be a string, because the cast throws for any other type.
            string txt = (string)value;
            // An exact display-name match is checked before any numeric reading, so a listed name
            // that happens to look like a number resolves by name.
            Scale result = FindScaleInList(true, txt, 0);
            if (null != result)
                return result;
            try
            {
                string numString = txt;
                string itemName = PropertyManager.GetLocalizedString("Custom");
                // Strips every occurrence of the localized Custom label before parsing. If the
                // label is "Custom", the input "Custom 2.5" becomes " 2.5".
                if (-1 != numString.IndexOf(itemName))
                    numString = numString.Replace(itemName, "");
                // double.Parse uses the current culture and allows surrounding white space, so "
                // 2.5" parses to 2.5. Non-numeric text throws FormatException, which is caught
                // below, and the method then returns null.
                double scaleVal = double.Parse(numString);
                // A listed scale whose value equals the number exactly is reused. Otherwise a new
                // Scale is built with the localized label as its name, such as (label, 2.5).
                result = FindScaleInList(false, null, scaleVal);
                if (null == result)
                    result = new Scale(itemName, ref scaleVal);
                return result;
            }
            catch (FormatException)
            {
            }
            return null;
        }
    }

    class AngleTypeConverter : ECCustomFormatTypeConverter, ECObjects.Expressions.IECPropertyValueFormatter
    {
        public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            if (value is double)
            {
                ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
                if (null == mr)
                    return null;
                double radians = (double)value;
                ECObjects.Units.UnitInitialization.Initialize();
                // ConvertECUnits runs toward RADIAN with true here and with false in
                // ConvertFromString. This makes the two methods inverse paths around the model's
                // AngleToString and AngleFromString.
                PropertyManager.ConvertECUnits(Units.Core.StandardUnits.RADIAN, propVal, ref radians, true);
                return CoordinateFormatter.AngleToString(radians, null, false, mr);
            }
            return value as string;
        }

        public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == mr)
                return null;
            double area;
            // Any nonzero status from AngleFromString is treated as failure and raised as
            // NotSupportedException. The local named area holds the parsed angle.
            if (0 != CoordinateFormatter.AngleFromString(out area, value, mr))
                throw new NotSupportedException();
            ECObjects.Units.UnitInitialization.Initialize();
            PropertyManager.ConvertECUnits(Units.Core.StandardUnits.RADIAN, propVal, ref area, false);
            return area;
        }
        #region IECPropertyValueFormatter 

        /// <summary>
        /// Angles cross into and out of expressions unchanged, with no model-unit scaling, unlike
        /// the area, distance and volume converters.
        /// </summary>
        public object ConvertFromExpressionType(ECObjects.Instance.IECPropertyValue propertyValue, object value)
        {
            return value;
        }

        public object ConvertToExpressionType(ECObjects.Instance.IECPropertyValue propertyValue)
        {
            return propertyValue.NativeValue;
        }

        public object GetValueContext(ECObjects.Instance.IECPropertyValue propVal)
        {
            return PropertyManager.GetModelRefFromInstance(propVal.Instance);
        }

        public ECObjects.Instance.IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return AngleFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public string GetFormattedString(ECObjects.Instance.IECPropertyValue propVal, ECObjects.Instance.IECInstance formatControl)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propVal.Instance);
            // A null native value formats as an empty string; otherwise NativeValue must be a
            // double for the cast that follows.
            if (null == propVal.NativeValue)
                return String.Empty;
            double radians = (double)propVal.NativeValue;
            return AngleFormatProvider.GetFormattedString(radians, formatControl, model);
        }

        public byte[] CreatePersistentFromFormatInstance(ECObjects.Instance.IECInstance formatControl)
        {
            // No DWG-class check and no unit pre- or post-processing happen here, unlike the area
            // and volume converters; serialization is left wholly to PropertyFormatter.
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public ECObjects.Instance.IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
        }

        public string CreateStringFromFormatInstance(ECObjects.Instance.IECInstance formatControl)
        {
            return PropertyFormatter.CreateStringFromFormatInstance(formatControl);
        }

        public ECObjects.Instance.IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromString(serializedFormatControl);
        }
        #endregion IECPropertyValueFormatter

        #region IECPropertyValueFormatterUI

        public virtual ECObjects.Instance.IECInstance ConvertFormatControlToMode(int mode, ECObjects.Instance.IECInstance formatControl)
        {
            return AngleFormatProvider.ConvertFormatControlToMode(mode, formatControl);
        }

        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, ECObjects.Schema.IECProperty property, ECObjects.Instance.IECInstance formatControl)
        {
            return AngleFormatProvider.GetDWGFormatString(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        public virtual ECObjects.Instance.IECInstance ConvertToEditorFormatInstance(ECObjects.Instance.IECInstance instanceWithNullPropertyValues)
        {
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public virtual ECObjects.Instance.IECInstance ConvertFromEditorFormatInstance(ECObjects.Instance.IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public virtual void HandleFormatPropertyValueChanged(out bool refresh, ECObjects.Instance.IECPropertyValue changedProperty)
        {
            // Never asks the format editor to refresh after a format property changes.
            refresh = false;
        }

        #endregion IECPropertyValueFormatterUI
    }
}
