/*
 * Shows a line style struct as read-only text of the form value;criteria, with the two reserved
 * line style codes replaced by localized words. ConvertToString builds that text, while
 * CanConvertFromString reports false and ConvertFromString ignores its input and returns null.
 */
using System;
using System.Diagnostics;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using System.Globalization;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Custom ECXA%ttribute  StructTypeConverter that consolidates Line style and 
    /// criterion  stored as two struct value sub-properties into 1 linestyle
    /// criteria. 1 linestyle criteria = (linestyle value) + ';' + (criteria).
    /// Note: this is a ReadOnly property.
    /// </summary>
    public class LineStyleCriteriaStructTypeConverter : CriteriaStructTypeConverter
    {
        #region Constants
        /// <summary>
        /// Reserved codes 0x7FFFFFFE (2147483646) and 0x7FFFFFFF (2147483647, int.MaxValue); they
        /// are compared as decimal strings with the stored Value.
        /// </summary>
        private const int LineStyleByCell = 0x7FFFFFFE;
        private const int LineStyleByLevel = 0x7FFFFFFF;
        #endregion

        #region Constructor/Destructor
        public LineStyleCriteriaStructTypeConverter()
            : base()
        { }
        #endregion

        #region Methods
        public override string ConvertToString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            object value
        )
        {
            // propVal must be a struct value; any other property value throws InvalidCastException
            // here.
            IECStructValue structValue = (IECStructValue)propVal;
            IECPropertyValue valuePropVal = structValue["Value"];

            // A missing or null Value gives empty text, whatever the criteria.
            if (null != valuePropVal && !valuePropVal.IsNull)
            {
                string lineStyleValue = string.Empty;
                // Matching uses the constant's ToString text, so a stored "2147483647" shows the
                // localized ByLevel word, while any other value such as "3" is shown unchanged.
                if (valuePropVal.StringValue.Equals(LineStyleByCell.ToString()))
                    lineStyleValue = TemplateExtensionManager.GetLocalizedString("ByCell");
                else if (valuePropVal.StringValue.Equals(LineStyleByLevel.ToString()))
                    lineStyleValue = TemplateExtensionManager.GetLocalizedString("ByLevel");
                else
                    lineStyleValue = valuePropVal.StringValue;

                IECPropertyValue stringPropVal = structValue["Criteria"];

                // With criteria the result is, for example, the localized ByLevel word followed by
                // ";x"; without criteria only the line style text is returned.
                if (stringPropVal.IsNull)
                    return lineStyleValue;
                else
                    return string.Format("{0};{1}", lineStyleValue, stringPropVal.StringValue);
            }
            else
            {
                return string.Empty;
            }
        }

        public override object ConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            string externalString
        )
        {
            // Asserts in debug builds that this is not reached while CanConvertFromString is
            // false; the struct is left unchanged.
            Debug.Assert(!CanConvertFromString(propVal, propertyDescriptor, unusedIndex));
            return null;
        }
        #endregion

        #region CanConvertFromString
        /// <summary>
        /// This is a read only property
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <returns></returns>
        public override bool CanConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex
        )
        {
            return false;
        }
        #endregion
    }
}
