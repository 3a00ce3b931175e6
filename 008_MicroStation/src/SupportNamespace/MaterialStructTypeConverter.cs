using System;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

using BMI = Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// This is the type converter for the struct type property in ECMaterialShaderConfiguration. It displays the
    /// Value member of the struct.
    /// </summary>
    public class MaterialStructTypeConverter : ECCustomFormatTypeConverter
        {
        private string      m_valuePropertyName;
        private string      m_typePropertyName;
        private string      m_criteriaPropertyName;

        /// <summary>
        /// Constructor
        /// </summary>
        public MaterialStructTypeConverter()
            {
            // "Value" names the struct member whose string form ConvertToString shows. The "Type"
            // and "Criteria" names are only stored here.
            this.m_valuePropertyName    = "Value";
            this.m_typePropertyName     = "Type";
            this.m_criteriaPropertyName = "Criteria";
            }

        /// <summary>
        /// We don't convert from string for any of the complex sub-properties, so a property value with
        /// instance data is unchanged.
        /// </summary>
        /// <param name="propVal">Property value to change</param>
        /// <param name="propertyDescriptor">Property descriptor to assist with the conversion</param>
        /// <param name="unusedIndex">Unused index</param>
        /// <param name="culture">The culture to help with the conversion</param>
        /// <param name="externalString">The string externalString that will be converted</param>
        /// <returns>null currently</returns>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            // We don't convert complex properties
            return null;
            }
            
        /// <summary>
        /// Sets whether you can convert from a string value to a ECProperty for this type
        /// </summary>
        /// <param name="propVal">Property value to change</param>
        /// <param name="propertyDescriptor">Property descriptor to assist with the conversion</param>
        /// <param name="unusedIndex">Unused index</param>
        /// <returns>bool indicating whether we can convert from the string</returns>
        public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            // Paired with ConvertFromString returning null, text typed into the grid is never
            // converted back into the struct.
            return false;
            }
            
        /// <summary>
        /// Converts an ECProperty
        /// </summary>
        /// <param name="propVal">Prop value to convert</param>
        /// <param name="propertyDescriptor">Property descriptor to assist with the conversion</param>
        /// <param name="unusedIndex">Unused index</param>
        /// <param name="culture">Culture to help with the conversion</param>
        /// <param name="value">Value to convert</param>
        /// <returns>A string representation of the value</returns>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            BMI.ModelReference modelRef = Utils.GetModelRefFromInstance(propVal.Instance);
            if (null == modelRef)
                modelRef = BMI.ModelReference.Active;
                
            // propVal must be an IECStructValue; any other value makes this cast throw
            // InvalidCastException. Only the member named by m_valuePropertyName is shown, as
            // text.
            IECPropertyValue value_prop = ((IECStructValue)propVal)[m_valuePropertyName];

            // A struct with no such member, or one whose member holds no value, shows as an empty
            // string rather than null.
            if (null != value_prop && false == value_prop.IsNull)
                {
                return value_prop.StringValue;
                }

            return string.Empty;
            }
        }
    }
