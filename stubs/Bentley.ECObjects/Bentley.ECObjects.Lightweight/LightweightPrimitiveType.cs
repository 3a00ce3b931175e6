// Stand-in for Bentley.ECObjects.Lightweight.LightweightPrimitiveType (EC framework): base of the lightweight
// primitive types; string, int and double writes are converted to the native type and written natively.
using System;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public abstract class LightweightPrimitiveType : LightweightType, IECPrimitiveType
    {
        protected LightweightPrimitiveType(string name) : base(name) { }

        public abstract override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public abstract override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value);

        public override string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            Convert.ToString(GetNativeValue(instanceData, propertyData, arrayIndex, propVal), CultureInfo.InvariantCulture);

        public override int GetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            Convert.ToInt32(GetNativeValue(instanceData, propertyData, arrayIndex, propVal), CultureInfo.InvariantCulture);

        public override double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            Convert.ToDouble(GetNativeValue(instanceData, propertyData, arrayIndex, propVal), CultureInfo.InvariantCulture);

        public override void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value) =>
            SetNativeValue(instanceData, propertyData, arrayIndex, propVal, ConvertTo(value));

        public override void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value) =>
            SetNativeValue(instanceData, propertyData, arrayIndex, propVal, ConvertTo(value));

        public override void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value) =>
            SetNativeValue(instanceData, propertyData, arrayIndex, propVal, ConvertTo(value));

        /// <summary>A value (or its string form) in this type's native CLR type.</summary>
        protected object ConvertTo(object value)
        {
            if (value == null || NativeCLRType.IsInstanceOfType(value)) return value;
            if (value is string text && NativeCLRType == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (value is string word && NativeCLRType == typeof(bool)) return bool.Parse(word);
            return Convert.ChangeType(value, NativeCLRType, CultureInfo.InvariantCulture);
        }

        protected void ThrowIfReadOnly(Delegate setter, IECPropertyValue propVal)
        {
            if (setter == null) throw new ECObjectsException.ReadOnly(propVal);
        }

        public override string ToString() => Name;
    }
}
