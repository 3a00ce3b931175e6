// Stand-in for Bentley.ECObjects.Lightweight.LightweightArrayType (EC framework): an array of structs of a lightweight
// class (or of primitive values); the caller's delegate counts the members, member N is an instance of the struct class
// over the same object whose values are read with array index N (a primitive member's delegates get member N's value).
using System;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightArrayType : IECLightweightType
    {
        public delegate int CountDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);

        readonly CountDelegate count;

        public LightweightArrayType(LightweightClass structClass, CountDelegate countDelegate)
        {
            StructClass = structClass;
            count = countDelegate;
        }

        /// <summary>An array of primitive values: member N is the member type's value read with array index N.</summary>
        public LightweightArrayType(IECLightweightType memberType, CountDelegate countDelegate)
        {
            MemberType = memberType;
            count = countDelegate;
        }

        public LightweightClass StructClass { get; }
        IECLightweightType MemberType { get; }
        public string Name => (StructClass?.Name ?? MemberType.Name) + "[]";
        public Type NativeCLRType => StructClass != null ? typeof(IECInstance[]) : typeof(object[]);
        public IsNullDelegate IsNullDelegate { get; set; }

        public object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            var members = Enumerable.Range(0, GetIntValue(instanceData, propertyData, arrayIndex, propVal));
            if (StructClass == null) return members.Select(i => MemberType.GetNativeValue(instanceData, propertyData, i, Member(propVal, i))).ToArray();
            var array = propVal as IECArrayValue ?? propVal?.Container as IECArrayValue;
            return members.Select(i => (IECInstance)new LightweightInstance(StructClass, instanceData) { ArrayIndex = i, ArrayValue = array }).ToArray();
        }

        public string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (StructClass == null)
                return string.Join("; ", Enumerable.Range(0, GetIntValue(instanceData, propertyData, arrayIndex, propVal))
                    .Select(i => MemberType.GetStringValue(instanceData, propertyData, i, Member(propVal, i))));
            return string.Join("; ", ((IECInstance[])GetNativeValue(instanceData, propertyData, arrayIndex, propVal))
                .Select(member => string.Join(", ", member.Select(v => v.StringValue))));
        }

        // The value of member N, which the member type's delegates get (the array value's member, else the value asked).
        static IECPropertyValue Member(IECPropertyValue propVal, int index) => (propVal as IECArrayValue)?[index] ?? propVal;

        public int GetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            count(instanceData, propertyData, arrayIndex, propVal);

        public double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            GetIntValue(instanceData, propertyData, arrayIndex, propVal);

        public void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value) =>
            throw new ECObjectsException.ReadOnly(propVal);
        public void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value) =>
            throw new ECObjectsException.ReadOnly(propVal);
        public void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value) =>
            throw new ECObjectsException.ReadOnly(propVal);
        public void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value) =>
            throw new ECObjectsException.ReadOnly(propVal);

        public override string ToString() => Name;
    }
}
