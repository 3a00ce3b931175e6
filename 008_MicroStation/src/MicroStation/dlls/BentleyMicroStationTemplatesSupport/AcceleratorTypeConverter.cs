using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using System.Globalization;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// AcceleratorTypeConverter
    /// </summary>
    public class AcceleratorTypeConverter : ECCustomFormatTypeConverter // NO NEED TO USE UNIT TYPE FORMATTING
        {
        /// <summary>
        /// AcceleratorTypeConverter
        /// </summary>
        public AcceleratorTypeConverter ()
            : base (true)
            {
            }

        /// <summary>
        /// ConvertFromString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="externalString"></param>
        /// <returns></returns>
        public override object? ConvertFromString (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo? culture, string externalString)
            {
            // This converter only displays values. CanConvertFromString below reports false, so no
            // typed text is turned back into a value here.
            return null;
            }

        /// <summary>
        /// CanConvertFromString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs (
        System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool CanConvertFromString (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            // Reporting false is what keeps ConvertFromString from being relied on to parse input.
            return false;
            }

        /// <summary>
        /// ConvertToString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo? culture, object? value)
            {
            // A missing or null property value shows as an empty string. IntValue is read only
            // after both checks pass.
            if ((null != propVal) && (!propVal.IsNull))
                {
                // The stored integer is rendered by ToolBoxManager rather than formatted here.
                return ToolBoxManager.ConvertAcceleratorToString (propVal.IntValue);
                }
            else
                return string.Empty;
            }
        }
    }
