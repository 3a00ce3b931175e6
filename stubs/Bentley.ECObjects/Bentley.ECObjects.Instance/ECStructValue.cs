// Stand-in for the EC framework's struct value: the member values of a struct class, held in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class ECStructValue : ECPropertyValue, IECStructValue
    {
        readonly StandaloneECInstance members;

        /// <summary>The struct value of a struct property, or an element of a struct array (structClass given).</summary>
        public ECStructValue(StandaloneECInstance instance, IECProperty property, IECClass structClass = null) : base(instance, property)
        {
            members = new StandaloneECInstance(structClass ?? (IECClass)property.Type);
        }

        public IECClass StructClass => members.ClassDefinition;

        public new bool IsNull => false;
        public new bool IsStruct => true;

        public IECPropertyValue this[string accessString] => GetPropertyValue(accessString);

        public IECPropertyValue GetPropertyValue(string accessString) => Contained(members.GetPropertyValue(accessString));

        IECPropertyValue Contained(IECPropertyValue value)
        {
            if (value is ECPropertyValue member && member.Container == members) member.Container = this;
            return value;
        }

        public IEnumerator<IECPropertyValue> GetEnumerator() => members.Select(Contained).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
