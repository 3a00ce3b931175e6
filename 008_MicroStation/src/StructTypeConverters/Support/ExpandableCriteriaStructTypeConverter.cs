/*
 * Presents a struct with "Value" and "Criteria" members as one editable text of the form
 * value;criteria. ConvertToString joins the two members for display, and ConvertFromString splits
 * edited text and writes the parts back into every struct the property descriptor enumerates, with
 * the pane's before- and after-change events raised around the writes.
 */
using System;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Custom ECXA%ttribute  StructTypeConverter that consolidates criterion  
    /// stored as two struct value sub-properties into 1 criteria. 
    /// 1 criteria = <string1> + ';' + <string2>
    /// </summary>
    public class ExpandableCriteriaStructTypeConverter : ECCustomFormatTypeConverter
    {
        #region Constructor/Destructor
        public ExpandableCriteriaStructTypeConverter()
            : base(true)
        { }
        #endregion

        #region Methods
        public override object ConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            string externalString
        )
        {
            ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);

            string[] subStrings;
            foreach (IECStructValue structValue in propertyDescriptor)
            {
                // Splitting at most once keeps later semicolons in the criteria: "A;B;C" sets
                // Value to "A" and Criteria to "B;C", while "A" alone sets only Value and leaves
                // Criteria as it was.
                subStrings = externalString.Split(new char[] { ';' }, 2);
                if (subStrings.Length > 0)
                    structValue["Value"].StringValue = subStrings[0];
                if (subStrings.Length > 1)
                    structValue["Criteria"].StringValue = subStrings[1];
            }

            ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);

            // The structs are already updated, so nothing is handed back.
            return null;
        }

        public override string ConvertToString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            object value
        )
        {
            IECStructValue structValue = (IECStructValue)propVal;

            IECPropertyValue valuePropVal = structValue["Value"];
            // A null Value yields empty text even when Criteria is set.
            if (!valuePropVal.IsNull)
            {
                IECPropertyValue stringPropVal = structValue["Criteria"];
                // Without criteria only the value shows; Value "Wall" with Criteria "x" gives
                // "Wall;x".
                if (stringPropVal.IsNull)
                    return valuePropVal.StringValue;
                else
                    return string.Format("{0};{1}", valuePropVal.StringValue, stringPropVal.StringValue);
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
