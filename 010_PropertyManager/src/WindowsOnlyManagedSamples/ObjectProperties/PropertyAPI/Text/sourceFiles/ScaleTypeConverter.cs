using System.Globalization;
using Bentley.ECObjects.UI;

namespace Bentley.Properties.TextProperties
{
    // The line spacing of a text element, a scale of its text height; -1 (the paragraphs differ) reads "VariesAcross".
    class ScaleTypeConverter : Bentley.Properties.ScaleTypeConverter
    {
        public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            if (value is double && (double)value == -1.0)
                return PropertyManager.GetLocalizedString("VariesAcross");
            return base.ConvertToString(propVal, propertyDescriptor, componentIndex, culture, value);
        }
    }
}
