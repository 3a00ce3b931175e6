// Stand-in for Bentley.ECObjects.Lightweight.LightweightInt32Type (EC framework): a lightweight int property type whose
// value is read and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightInt32Type : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate int ValueDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value);

        public LightweightInt32Type(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("int")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightInt32Type(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(int);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            m_valueDelegate(instanceData, propertyData, arrayIndex, propVal);

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, (int)ConvertTo(value));
        }
    }
}
