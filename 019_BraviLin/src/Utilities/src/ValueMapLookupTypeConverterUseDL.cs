/*
 * Offers the values, not the keys, of the map returned by SchemaUtilities.GetMapValues as a sorted
 * dropdown, filled once per converter object. ConvertTo only turns a value into its string.
 * ConvertFrom converts text to the property's double, boolean or integer type as reported by
 * ECTypeHelper.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Units;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Persistence.Query;
using Bentley.Units.Core;
using Bentley.Plant.Utilities;
using StringComparer = Bentley.Plant.Utilities.StringComparer;

namespace Bentley.Plant.TypeConverters
{
   public class ValueMapLookupTypeConverterUseDL : ECSimpleStringListTypeConverter
   {
        /// <summary>
        /// Sorted map values; as in the key-based converter, loading is skipped once this list is
        /// non-empty.
        /// </summary>
        ArrayList values = new ArrayList();

        protected override ICollection GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            FillValues(propVal);
            return values;
        }

        private void FillValuesFromContext(ITypeDescriptorContext context)
        {
            if (values.Count != 0) return;
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);

            if (propVal == null) return;
            IECInstance lookupAttributeInstance = propVal.Property.GetCustomAttributes("LOOKUP_VALUE_MAP_POINTER");
            if (lookupAttributeInstance != null)
            {
                FillValues(propVal);
            }
            return;
        }

        private void FillValues(IECPropertyValue propVal)
        {
            if (values.Count != 0) return;
            Hashtable hTable = SchemaUtilities.GetMapValues(propVal.Property.Name, propVal.Instance.ClassDefinition);

            // Only the map's values are listed, so the keys play no part in this converter.
            System.Collections.IEnumerator myEnumerator = hTable.Values.GetEnumerator();
            while (myEnumerator.MoveNext())
                values.Add(myEnumerator.Current);
            values.Sort(new StringComparer());
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
                return value;
            return value.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // If the value, the context or the property value taken from the context is missing,
            // the input is returned unchanged.
            if (value == null || context == null)
                return value;

            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);

            if (propVal == null)
                return value;

            try
            {
                IECType propType = propVal.Property.Type;
                // For example, "12" for an integer property returns 12 and "true" for a boolean
                // property returns true, while properties of other types keep the input.
                if (ECTypeHelper.IsDouble(propType))
                    return (Convert.ToDouble(value));
                else if (ECTypeHelper.IsBoolean(propType))
                    return (Convert.ToBoolean(value));
                else if (ECTypeHelper.IsInteger(propType))
                    return (Convert.ToInt32(value));
                return value;
            }
            catch
            {
            }
            // Reached when a conversion throws, for example "abc" for a double property; the
            // original value then comes back unconverted.
            return value;
        }
        public bool GetStandardValuesExclusive()
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
