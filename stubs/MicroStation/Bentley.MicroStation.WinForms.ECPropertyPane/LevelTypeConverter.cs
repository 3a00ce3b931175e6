// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LevelTypeConverter (MicroStation property pane): shows a level
// id as the level's name in the active file (an id it has no level for as the number).
using System;
using System.ComponentModel;
using System.Globalization;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LevelTypeConverter : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int number) return Format(number);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected virtual string Format(int value)
        {
            var names = Settings.LevelNames();
            return value >= 1 && value <= names.Count ? names[value - 1] : value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
