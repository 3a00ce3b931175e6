// Stand-in for Bentley.ECObjects.UI.ECCustomFormatTypeConverter (EC framework UI): a type converter whose text
// conversions get the EC property value and the grid's descriptor; the grid's TypeConverter calls are passed on to them.
using System;
using System.ComponentModel;
using System.Globalization;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    /// <summary>
    /// Routes the grid's TypeConverter calls to the string hooks with the descriptor's first value
    /// and index 0; string is the only target type. By default text is converted to the current
    /// value's type, so "5" becomes 5 for an int value.
    /// </summary>
    public abstract class ECCustomFormatTypeConverter : TypeConverter
    {
        readonly bool expandable;

        protected ECCustomFormatTypeConverter() : this(false) { }
        protected ECCustomFormatTypeConverter(bool expandable) { this.expandable = expandable; }

        public virtual bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex) => true;

        /// <summary>By default the text is converted to the property's current value type.</summary>
        public virtual object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
        {
            var type = propVal?.NativeValue?.GetType();
            return type == null || type == typeof(string) ? externalString : Convert.ChangeType(externalString, type, culture ?? CultureInfo.CurrentCulture);
        }

        public virtual string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value) =>
            Convert.ToString(value, culture ?? CultureInfo.CurrentCulture) ?? string.Empty;

        static ECEnumerablePropertyDescriptor Descriptor(ITypeDescriptorContext context) => context?.PropertyDescriptor as ECEnumerablePropertyDescriptor;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            var descriptor = Descriptor(context);
            return sourceType == typeof(string) && CanConvertFromString(descriptor?.FirstPropertyValue, descriptor, 0);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var descriptor = Descriptor(context);
            return ConvertFromString(descriptor?.FirstPropertyValue, descriptor, 0, culture, value as string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var descriptor = Descriptor(context);
            return ConvertToString(descriptor?.FirstPropertyValue, descriptor, 0, culture, value);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) => expandable;
    }
}
