// Stand-in for Bentley.ECObjects.UI.ECSimpleListTypeConverter (EC framework UI): an integer property shown by the
// names of its standard values; the grid offers the names and stores the value of the name chosen.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public class ECSimpleListTypeConverter : ECCustomFormatTypeConverter
    {
        public ECSimpleListTypeConverter() { }
        public ECSimpleListTypeConverter(bool cantCache) { CantCache = cantCache; }

        /// <summary>Whether the standard values are asked for afresh each time.</summary>
        public bool CantCache { get; }

        protected virtual ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor) =>
            new ECStandardValueMemberArray();

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
        {
            var member = GetStandardValueMemberArray(propVal, propertyDescriptor).FirstOrDefault(m => m.Name == externalString);
            return member != null ? member.Value : int.Parse(externalString, culture ?? CultureInfo.CurrentCulture);
        }

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
        {
            var member = value is int number ? GetStandardValueMemberArray(propVal, propertyDescriptor).FirstOrDefault(m => m.Value == number) : null;
            return member != null ? member.Name : Convert.ToString(value, culture ?? CultureInfo.CurrentCulture);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var descriptor = context?.PropertyDescriptor as ECEnumerablePropertyDescriptor;
            return new StandardValuesCollection(GetStandardValueMemberArray(descriptor?.FirstPropertyValue, descriptor).Select(m => m.Value).ToArray());
        }
    }
}
