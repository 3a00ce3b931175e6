// Stand-in for Bentley.ECObjects.Lightweight.LightweightDPoint3dType (EC framework): a lightweight Bentley.Geometry.DPoint3d property type whose
// value is read (into an out parameter) and written through the caller's delegates.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightDPoint3dType : LightweightPrimitiveType
    {
        readonly ValueDelegate m_valueDelegate;
        readonly SetDelegate m_setDelegate;

        public delegate void ValueDelegate(out Bentley.Geometry.DPoint3d value, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref Bentley.Geometry.DPoint3d value);

        public LightweightDPoint3dType(ValueDelegate valueDelegate, SetDelegate setDelegate) : base("point3d")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setDelegate;
        }

        public LightweightDPoint3dType(ValueDelegate valueDelegate) : this(valueDelegate, null) { }

        public override Type NativeCLRType => typeof(Bentley.Geometry.DPoint3d);

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            Bentley.Geometry.DPoint3d value;
            m_valueDelegate(out value, instanceData, propertyData, arrayIndex, propVal);
            return value;
        }

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            ThrowIfReadOnly(m_setDelegate, propVal);
            var native = (Bentley.Geometry.DPoint3d)ConvertTo(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, ref native);
        }
    }
}
