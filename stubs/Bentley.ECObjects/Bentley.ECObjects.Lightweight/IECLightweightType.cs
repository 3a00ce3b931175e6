// Stand-in for Bentley.ECObjects.Lightweight.IECLightweightType (EC framework): a property type whose values are read
// from and written to the object behind an instance through the type's delegates.
using System;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public interface IECLightweightType : IECType
    {
        Type NativeCLRType { get; }
        object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        int GetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
        /// <summary>Asked before the value is read; null when the type has none.</summary>
        IsNullDelegate IsNullDelegate { get; set; }
        void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value);
        void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value);
        void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value);
        void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value);
    }
}
