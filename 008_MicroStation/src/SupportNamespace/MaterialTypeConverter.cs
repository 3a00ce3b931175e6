namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Converts material types contained in a basic string value the type is a semi colon delimited string with a path to the 
    /// Material shader for example bindable/shaders/mat_shd_0;bentley/materials/wood_0 would be displayed as bentley/materials/wood_0 
    /// </summary>
    public class MaterialTypeConverter : Bentley.ECObjects.UI.ECCustomFormatTypeConverter
        {
        ///<summary>
        /// Constructor
        /// </summary>
        public MaterialTypeConverter()
            {
            }

        /// <summary>
        /// We don't convert from string for any of the complex sub-properties, so a property value with
        /// instance data is unchanged.
        /// </summary>
        public override object ConvertFromString(Bentley.ECObjects.Instance.IECPropertyValue propVal, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            // We don't convert complex properties
            return null;
            }

        public override bool CanConvertFromString(Bentley.ECObjects.Instance.IECPropertyValue propVal, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            // No text is ever converted back; ConvertFromString returns null for the same reason.
            return false;
            }

        /// <summary>
        /// If the type is divided by a ';' then returns second half.
        /// </summary>
        /// <param name="value">string.</param>
        /// <returns>string.</returns>
        public override string ConvertToString(Bentley.ECObjects.Instance.IECPropertyValue propVal, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            string converted;
            converted = value as string;

            if (null != converted)
                {
                string[] splitString = converted.Split(';');
                // Only exactly two parts count. "a;b" shows "b", while "a;b;c" and "abc" come back
                // unchanged. "a;" splits into "a" and "", so it shows an empty string.
                if (splitString.Length == 2)
                    {
                    return splitString[1];
                    }
                return converted;
                }
            // A null or non-string value shows as an empty string.
            return string.Empty;
            }
        }
    }
