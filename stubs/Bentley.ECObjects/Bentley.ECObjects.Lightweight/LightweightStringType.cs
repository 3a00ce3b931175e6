// Stand-in for Bentley.ECObjects.Lightweight.LightweightStringType (EC framework): a lightweight string property type whose
// value is read and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightStringType : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate string ValueDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value);

        public LightweightStringType(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("string")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightStringType(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(string);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            m_valueDelegate(instanceData, propertyData, arrayIndex, propVal);

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, (string)ConvertTo(value));
        }
    }
}
