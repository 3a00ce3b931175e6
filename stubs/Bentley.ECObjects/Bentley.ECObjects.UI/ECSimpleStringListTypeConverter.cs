// Stand-in for Bentley.ECObjects.UI.ECSimpleStringListTypeConverter (EC framework UI): a string property whose grid
// offers a list of standard values (their text); cantCache asks for the list afresh each time.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public class ECSimpleStringListTypeConverter : ECCustomFormatTypeConverter
    {
        public ECSimpleStringListTypeConverter(bool cantCache) { CantCache = cantCache; }
        public ECSimpleStringListTypeConverter() : this(false) { }

        public bool CantCache { get; }

        protected virtual ICollection GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor) =>
            new ArrayList();

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString) =>
            externalString;

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value) =>
            value?.ToString() ?? string.Empty;

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var descriptor = context?.PropertyDescriptor as ECEnumerablePropertyDescriptor;
            return new StandardValuesCollection(GetStandardValueMemberArray(descriptor?.FirstPropertyValue, descriptor).Cast<object>().ToArray());
        }
    }
}
