using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// MenuRelativePositionTypeConverter
    /// </summary>
    public class MenuRelativePositionTypeConverter : ECCustomFormatTypeConverter // NO NEED TO USE UNIT TYPE FORMATTING
        {
        /// <summary>
        /// MenuRelativePositionTypeConverter
        /// </summary>
        public MenuRelativePositionTypeConverter ()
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
            // Display-only converter. CanConvertFromString reports false, so typed text is never
            // parsed here.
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
            // A null or missing value displays as Below, the same text as any non-zero value.
            if ((null != propVal) && (!propVal.IsNull))
                {
                // Only 0 shows Above. Every other integer shows Below, so 1 and 5 look alike.
                if (0 == propVal.IntValue)
                    return TemplateExtensionManager.GetLocalizedString ("RELATIVE_Above");
                else
                    return TemplateExtensionManager.GetLocalizedString ("RELATIVE_Below");
                }
            else
                return TemplateExtensionManager.GetLocalizedString ("RELATIVE_Below");
            }
        }
    }
