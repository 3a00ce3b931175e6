// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ColorTypeConverter (MicroStation property pane): shows an
// element colour (an ElementColor or a colour index) as text and reads a colour index back (as an ElementColor for a
// property of that type).
using System;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ColorTypeConverter : ECCustomFormatTypeConverter
    {
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value) =>
            value == null ? string.Empty : Convert.ToString(value, culture ?? CultureInfo.CurrentCulture);

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
        {
            var index = int.Parse(externalString, culture ?? CultureInfo.CurrentCulture);
            if ((propVal?.Type as IECPrimitiveType)?.NativeCLRType != typeof(ElementColor)) return index;
            var color = new ElementColor();   // a property of type ElementColor takes the colour of that index
            color.SetIndex(index, ModelReference.Active);
            return color;
        }
    }
}
