using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;


namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// This is a type converter specific for the ProjectionNamedGroup datatype. It displays the string value of the property.
    /// </summary>
    public class ProjectionNamedGroupTypeConverter : ECCustomFormatTypeConverter
        {
        ///<summary>
        /// Constructor
        /// </summary>
        public ProjectionNamedGroupTypeConverter()
            {
            }
            
        /// <summary>
        /// We don't convert from string for any of the complex sub-properties, so a property value with
        /// instance data is unchanged.
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            // We don't convert complex properties
            return null;
            }

        /// <summary>
        /// Returns if you can convert the associated ECProperty from a string value
        /// </summary>
        /// <param name="propVal">Property value to convert</param>
        /// <param name="propertyDescriptor">Property descriptor to assist with the conversion</param>
        /// <param name="unusedIndex">Unused index</param>
        /// <returns>false, conversion from string is not supported</returns>
        public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            // Together with ConvertFromString returning null, no text typed in the grid is
            // converted back into the property.
            return false;
            }

        /// <summary>
        /// Converts the passed in value to a string.
        /// </summary>
        /// <param name="value">string.</param>
        /// <returns>string.</returns>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            string converted;
            converted = value as string;

            // Strings pass through unchanged. Any non-string value, including null, shows as an
            // empty string.
            if (null != converted)
                return converted;
            return string.Empty;
            }
        }
    }
