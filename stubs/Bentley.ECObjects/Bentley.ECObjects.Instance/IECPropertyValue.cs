// Stand-in for Bentley.ECObjects.Instance.IECPropertyValue (EC framework): the value of one property of an instance.
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public interface IECPropertyValue
    {
        IECProperty Property { get; }
        IECType Type { get; }
        IECInstance Instance { get; }
        string AccessString { get; }
        bool IsNull { get; }
        /// <summary>The value as a string; false when it is null.</summary>
        bool TryGetStringValue(out string value);
        /// <summary>The value as a double; false when it is null.</summary>
        bool TryGetDoubleValue(out double value);
        object NativeValue { get; set; }
        string StringValue { get; set; }
        double DoubleValue { get; set; }
        int IntValue { get; set; }
        bool IsArray { get; }
        bool IsStruct { get; }
        /// <summary>Neither an array nor a struct.</summary>
        bool IsPrimitive { get; }
        /// <summary>The member values of an array or struct value; null for a primitive one.</summary>
        IECNamedValueContainer ContainedValues { get; }
        /// <summary>Makes the value null.</summary>
        /// <summary>What holds the value: the instance, the struct value of a member, the array value of an element.</summary>
        IECValueContainer Container { get; }
        /// <summary>The element's place in its array, -1 for a value that is no array element.</summary>
        int ArrayIndex { get; }
        bool IsAlwaysNull { get; }
        void SetToNull();
        /// <summary>Throws when the value can't be held by the property.</summary>
        void Validate(object value);
    }
}
