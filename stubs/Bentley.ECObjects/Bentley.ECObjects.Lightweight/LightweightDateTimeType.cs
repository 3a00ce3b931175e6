// Stand-in for Bentley.ECObjects.Lightweight.LightweightDateTimeType (EC framework): a lightweight DateTime property type whose
// value is read (into an out parameter) and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightDateTimeType : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate void ValueDelegate(out DateTime value, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DateTime value);

        public LightweightDateTimeType(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("dateTime")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightDateTimeType(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(DateTime);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            DateTime value;
            m_valueDelegate(out value, instanceData, propertyData, arrayIndex, propVal);
            return value;
        }

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            var native = (DateTime)ConvertTo(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, ref native);
        }
    }
}
