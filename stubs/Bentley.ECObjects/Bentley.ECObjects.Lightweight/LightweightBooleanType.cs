// Stand-in for Bentley.ECObjects.Lightweight.LightweightBooleanType (EC framework): a lightweight bool property type whose
// value is read and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightBooleanType : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate bool ValueDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value);

        public LightweightBooleanType(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("boolean")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightBooleanType(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(bool);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            m_valueDelegate(instanceData, propertyData, arrayIndex, propVal);

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, (bool)ConvertTo(value));
        }
    }
}
