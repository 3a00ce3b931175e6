using System.Globalization;
using System.Drawing.Design;

using Bentley.MicroStation;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Units;

namespace Bentley.Properties.TextProperties
{
    /// <summary>
    /// Angle converter for text properties. It also handles a selection whose elements disagree,
    /// and shows that case as the localized "VariesAcross" text.
    /// </summary>
    class TextAngleTypeConnverter : AngleTypeConverter
    {
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            // check if the value is a flag because if so we should be returning that the attribute very across the selectiong
            if (value.GetType() == typeof(TextPropertyStates))
            {
                TextPropertyStates textStates = (TextPropertyStates) value;

                // if the variation value is selected return
                if (TextPropertyStates.VARIES  == textStates)
                {
                    return PropertyManager.GetLocalizedString ("VariesAcross");
                }
            }

            // Doubles, and any state other than VARIES, use the normal angle formatting.
            return base.ConvertToString (propVal, propertyDescriptor, componentIndex, culture, value);
        }
    }
}
