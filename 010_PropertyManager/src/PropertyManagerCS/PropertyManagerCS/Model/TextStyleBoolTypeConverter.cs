// Written for a gap of 010_PropertyManager: the type converter of the "TextStyleBool" extended type
// (TextStyleObjPropertyEnabler): a text style's yes/no value, or VARIES (TextStyleBoolTypeConverterStates) for several styles.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Bentley.Properties.Model
    {
    internal class TextStyleBoolTypeConverter : BooleanConverter
        {
        public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
            if (destinationType == typeof (string) && value is TextStyleBoolTypeConverterStates)
                {
                TextStyleBoolTypeConverterStates state = (TextStyleBoolTypeConverterStates) value;
                if (TextStyleBoolTypeConverterStates.VARIES == state)
                    return PropertyManager.GetLocalizedString ("Varies");
                value = TextStyleBoolTypeConverterStates.TRUE == state;
                }
            return base.ConvertTo (context, culture, value, destinationType);
            }
        }
    }
