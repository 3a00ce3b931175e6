// Stand-in for Bentley.ECObjects.Lightweight.LightweightDoubleType (EC framework): a lightweight double property type whose
// value is read and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightDoubleType : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate double ValueDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value);

        public LightweightDoubleType(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("double")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightDoubleType(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(double);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            m_valueDelegate(instanceData, propertyData, arrayIndex, propVal);

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, (double)ConvertTo(value));
        }
    }
}
