// Stand-in for the EC framework's value of one member of a lightweight struct array: the container of the member
// instance's values (their Container), which says the member's array index.
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightStructMemberValue : IECStructValue
    {
        readonly LightweightInstance member;

        public LightweightStructMemberValue(LightweightInstance member) { this.member = member; }

        public IECProperty Property => null;
        public IECType Type => member.LightweightClass;
        public IECInstance Instance => member;
        public string AccessString => member.LightweightClass.Name;
        public bool IsNull => false;
        public bool TryGetStringValue(out string value) { value = StringValue; return true; }
        public bool TryGetDoubleValue(out double value) { value = 0.0; return false; }
        public object NativeValue { get { return member; } set { throw new ECObjectsException.ReadOnly(this); } }
        public string StringValue { get { return member.ToString(); } set { throw new ECObjectsException.ReadOnly(this); } }
        public double DoubleValue { get { return 0.0; } set { throw new ECObjectsException.ReadOnly(this); } }
        public int IntValue { get { return 0; } set { throw new ECObjectsException.ReadOnly(this); } }
        public bool IsArray => false;
        public bool IsStruct => true;
        public bool IsPrimitive => false;
        public IECNamedValueContainer ContainedValues => null;
        public IECValueContainer Container => member;
        public int ArrayIndex => member.ArrayIndex;
        public bool IsAlwaysNull => false;
        public void SetToNull() => throw new ECObjectsException.ReadOnly(this);
        public void Validate(object value) { }

        public IECPropertyValue this[string accessString] => member[accessString];
        public IECPropertyValue GetPropertyValue(string accessString) => member.GetPropertyValue(accessString);
        public IEnumerator<IECPropertyValue> GetEnumerator() => member.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
