// Stand-in for Bentley.ECObjects.UI.ECBaseStandardValuesTypeConverter (EC framework UI): base of converters that offer
// standard values in the property grid.
using System.ComponentModel;

namespace Bentley.ECObjects.UI
{
    public class ECBaseStandardValuesTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
    }
}
