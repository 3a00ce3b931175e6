// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.TransparencyTypeConverter (MicroStation property pane): shows an element's transparency (percent).
using System;
using System.ComponentModel;
using System.Globalization;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class TransparencyTypeConverter : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int number) return Format(number);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected virtual string Format(int value) => value.ToString(CultureInfo.InvariantCulture) + "%";
    }
}
