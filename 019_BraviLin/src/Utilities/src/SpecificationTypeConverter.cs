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
using Bentley.Plant.SpecReader;
using StringComparer = Bentley.Plant.Utilities.StringComparer;

namespace Bentley.Plant.TypeConverters
{
   /// <summary>
   /// Offers the specs returned by DatabaseUtilities.GetSpecs for the instance as a closed
   /// drop-down list, queried afresh on each call.
   /// </summary>
   public class SpecificationTypeConverter:ECCustomFormatTypeConverter
    {
        private ArrayList GetSpecs(IECInstance ecInst)
        {
            ArrayList lstSpecAL = DatabaseUtilities.GetSpecs(ecInst, null);
            StringComparer comparerObj = new StringComparer();
            // The specs are sorted so the combo order, and the index 0 used as the fallback below,
            // stay the same between calls.
            lstSpecAL.Sort(comparerObj);
            return lstSpecAL;
        }

        #region [ComboInterface OverRiedes]
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            ArrayList lstSpecAL = GetSpecs(propVal.Instance);
            return new StandardValuesCollection(lstSpecAL);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public  bool GetStandardValuesExclusive()
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Called to retrieve the value if the user typed in a custom value. In this case value is the string the user entered
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, string value)
        {
            ArrayList lstSpec = GetSpecs(propVal.Instance);
            // Typed text is kept only when it equals a listed spec exactly; ArrayList.Contains
            // uses Equals, so case matters. Otherwise the first sorted spec is returned. With no
            // specs, the result is an empty string.
            if (lstSpec.Count > 0)
                return !string.IsNullOrEmpty(value) && lstSpec.Contains(value) ? value : lstSpec[0];

            return string.Empty;
        }
        /// <summary>
        /// Called to convert the current value to a string to display. The dynamic list can support values that are NOT in the standard value dynamic list,
        /// although the display combo-box only shows items the are part of the standard value dynamic list; users may still type in custom values.
        /// A custom value is kept if it exists, otherwise the first value in the standard value dynamic list is used.
        /// </summary>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {
            ArrayList lstSpec = GetSpecs(propVal.Instance);
            string dispValue = value == null ? string.Empty : value.ToString();
            // A blank current value is shown as the first spec rather than as empty.
            if ((string.IsNullOrEmpty(dispValue)) && lstSpec.Count > 0)
                return lstSpec[0] as string;
            if (lstSpec.Count > 0)
                return (!string.IsNullOrEmpty(dispValue) || (lstSpec.Contains(dispValue)) ? dispValue : lstSpec[0] as string);
            return "";
        }
    }
}
