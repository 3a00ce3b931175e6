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
        object NativeValue { get; set; }
        string StringValue { get; set; }
        double DoubleValue { get; set; }
        int IntValue { get; set; }
        bool IsArray { get; }
        bool IsStruct { get; }
        /// <summary>The member values of an array or struct value; null for a primitive one.</summary>
        IECNamedValueContainer ContainedValues { get; }
        /// <summary>Makes the value null.</summary>
        void SetToNull();
    }
}
