// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LineStyleTypeConverter (MicroStation property pane): shows an element's line style number (0-7 standard styles).
using System;
using System.ComponentModel;
using System.Globalization;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LineStyleTypeConverter : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int number) return Format(number);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected virtual string Format(int value) => value < 0 || value > 7 ? "Custom " + value.ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
    }
}
