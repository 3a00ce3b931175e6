/*
 * Offers the keys of the value map that SchemaUtilities.GetMapValues finds for the property and
 * class as a sorted dropdown, and translates between key and mapped value when converting. The key
 * list and table are filled once per converter object: once values holds anything, no further
 * lookup is made. ConvertTo maps a key to its value. ConvertFrom searches the table for an entry
 * whose value equals the given string and returns its key.
 */
using System;
using System.ComponentModel;
using System.Collections;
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
   public class ValueMapLookupTypeConverter : ECSimpleStringListTypeConverter
   {
        /// <summary>
        /// Sorted keys of hTable. Whether this list is empty is the only test for whether the map
        /// has been loaded, so an empty map is looked up again on every call.
        /// </summary>
        ArrayList values = new ArrayList();
        Hashtable hTable = new Hashtable();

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
            // Loading from the context happens only for properties that carry
            // LOOKUP_VALUE_MAP_POINTER, whereas GetStandardValueMemberArray loads without this
            // check.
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
            hTable = SchemaUtilities.GetMapValues(propVal.Property.Name, propVal.Instance.ClassDefinition);
           
            System.Collections.IEnumerator myEnumerator = hTable.Keys.GetEnumerator();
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
            FillValuesFromContext(context);
            // A key found in the table is shown as its mapped value; anything else passes through
            // unchanged.
            if (value != null && hTable.ContainsKey(value))
                return hTable[value]; 
            return value;
        
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            FillValuesFromContext(context);
            string sKey = "";
            System.Collections.IEnumerator myEnumerator = hTable.Keys.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                // This is a linear search by value. If several keys map to the same value, the
                // first one enumerated wins, and no match yields an empty string.
                if (hTable[myEnumerator.Current] as string == value as string)
                {
                    sKey = myEnumerator.Current as string;
                    break;
                }
            }
            return sKey;
        }

        public  bool GetStandardValuesExclusive()
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
