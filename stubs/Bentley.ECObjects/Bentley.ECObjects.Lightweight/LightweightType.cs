// Stand-in for Bentley.ECObjects.Lightweight.LightweightType (EC framework): base of the lightweight property types;
// the type's null and read-only delegates, asked for each value of a property of the type.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public abstract class LightweightType : IECLightweightType
    {
        protected LightweightType(string name) { Name = name; }

        public string Name { get; }
        public abstract Type NativeCLRType { get; }
        public abstract object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public abstract string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public abstract int GetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public abstract double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        public abstract void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value);
        public abstract void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value);
        public abstract void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value);
        public abstract void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value);

        public IsNullDelegate IsNullDelegate { get; set; }

        /// <summary>Asked for each value of a property of this type before a write, unless the property has its own.</summary>
        public ReadOnlyDelegate IsReadOnlyDelegate { get; set; }
    }
}
