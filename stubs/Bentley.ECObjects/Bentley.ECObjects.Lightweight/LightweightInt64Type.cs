// Stand-in for Bentley.ECObjects.Lightweight.LightweightInt64Type (EC framework): a lightweight long property type whose
// value is read and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightInt64Type : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate long ValueDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, long value);

        public LightweightInt64Type(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("long")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightInt64Type(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(long);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            m_valueDelegate(instanceData, propertyData, arrayIndex, propVal);

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, (long)ConvertTo(value));
        }
    }
}
