// Stand-in for Bentley.ECObjects.Instance.ECPropertyValue (EC framework): a primitive property value held in memory,
// converted to the property's type on write; a change raises the instance's ECPropertyValueChanged.
using System;
using System.Globalization;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class ECPropertyValue : IECPropertyValue
    {
        object value;

        public ECPropertyValue(StandaloneECInstance instance, IECProperty property)
        {
            Instance = instance;
            Property = property;
            Container = instance;
        }

        public IECValueContainer Container { get; internal set; }
        public int ArrayIndex { get; internal set; } = -1;
        public bool IsAlwaysNull => false;

        public IECProperty Property { get; }
        public IECType Type => Property.Type;
        public IECInstance Instance { get; }
        public string AccessString => Property.Name;
        public bool IsNull => value == null;

        public bool TryGetStringValue(out string value)
        {
            value = IsNull ? null : StringValue;
            return !IsNull;
        }

        public bool TryGetDoubleValue(out double value)
        {
            value = IsNull ? 0.0 : DoubleValue;
            return !IsNull;
        }

        public object NativeValue
        {
            get { return value; }
            set
            {
                if (Instance.IsReadOnly) throw new InvalidOperationException($"instance of {Instance.ClassDefinition.Name} is read-only");
                var converted = Type is ECPrimitiveType primitive ? primitive.Convert(value) : value;
                if (Equals(converted, this.value)) return;
                this.value = converted;
                ((StandaloneECInstance)Instance).OnPropertyValueChanged(this);
            }
        }

        public string StringValue
        {
            get { return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }
            set { NativeValue = value; }
        }

        public double DoubleValue
        {
            get { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
            set { NativeValue = value; }
        }

        public int IntValue
        {
            get { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
            set { NativeValue = value; }
        }

        public bool IsArray => false;
        public bool IsStruct => false;
        public bool IsPrimitive => !(this is IECArrayValue) && !(this is IECStructValue);
        public IECNamedValueContainer ContainedValues => null;
        public void SetToNull() => NativeValue = null;

        public void Validate(object value)
        {
            if (Type is ECPrimitiveType primitive) primitive.Convert(value);
        }

        public override string ToString() => AccessString + "=" + StringValue;
    }
}
