// Stand-in for the EC framework's value of one member of a lightweight struct array: the container of the member
// instance's values (their Container), which says the member's array index; held by the array value (its Container),
// whose property's member extended type the pane shows it with.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightStructMemberValue : IECStructValue
    {
        readonly LightweightInstance member;

        public LightweightStructMemberValue(LightweightInstance member) { this.member = member; }

        public IECProperty Property => member.ArrayValue?.Property;
        public IECType Type => member.LightweightClass;
        public IECInstance Instance => member;
        public string AccessString => Property?.Name ?? member.LightweightClass.Name;
        public bool IsNull => false;
        public bool TryGetStringValue(out string value) { value = StringValue; return true; }
        public bool TryGetDoubleValue(out double value) { value = 0.0; return false; }
        public object NativeValue { get { return member; } set { throw new ECObjectsException.ReadOnly(this); } }
        public string StringValue { get { return string.Join(", ", member.Select(v => v.StringValue)); } set { throw new ECObjectsException.ReadOnly(this); } }
        public double DoubleValue { get { return 0.0; } set { throw new ECObjectsException.ReadOnly(this); } }
        public int IntValue { get { return 0; } set { throw new ECObjectsException.ReadOnly(this); } }
        public bool IsArray => false;
        public bool IsStruct => true;
        public bool IsPrimitive => false;
        public IECNamedValueContainer ContainedValues => member;
        public IECValueContainer Container => member.ArrayValue as IECValueContainer ?? member;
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
