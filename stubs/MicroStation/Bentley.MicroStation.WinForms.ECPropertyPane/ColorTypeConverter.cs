// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ColorTypeConverter (MicroStation property pane): shows an
// element colour (an ElementColor or a colour index) as text and reads a colour index back.
using System;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ColorTypeConverter : ECCustomFormatTypeConverter
    {
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value) =>
            value == null ? string.Empty : Convert.ToString(value, culture ?? CultureInfo.CurrentCulture);

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString) =>
            int.Parse(externalString, culture ?? CultureInfo.CurrentCulture);
    }
}
