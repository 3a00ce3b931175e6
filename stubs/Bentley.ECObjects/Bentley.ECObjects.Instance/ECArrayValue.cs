// Stand-in for the EC framework's array value: a list of primitive or struct element values held in memory. Reading
// the element just past the end appends a new (null or empty struct) element.
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class ECArrayValue : ECPropertyValue, IECArrayValue, IECValueContainer
    {
        readonly List<IECPropertyValue> elements = new List<IECPropertyValue>();
        readonly StandaloneECInstance owner;

        public ECArrayValue(StandaloneECInstance instance, IECProperty property) : base(instance, property)
        {
            owner = instance;
        }

        public new bool IsNull => elements.Count == 0;
        public new bool IsArray => true;
        public int Count => elements.Count;

        public IECPropertyValue this[int index]
        {
            get
            {
                if (index == elements.Count)
                {
                    var elementType = ((ECArrayType)Property.Type).ElementType;
                    elements.Add(elementType is IECClass structClass
                        ? new ECStructValue(owner, Property, structClass)
                        : (IECPropertyValue)new ECPropertyValue(owner, new ECProperty(Property.Name, elementType)));
                    var added = (ECPropertyValue)elements[index];
                    added.Container = this;
                    added.ArrayIndex = index;
                }
                return elements[index];
            }
        }

        /// <summary>Removes the element; the ones after it move up one place.</summary>
        public void RemoveAt(int index)
        {
            elements.RemoveAt(index);
            for (int i = index; i < elements.Count; i++) ((ECPropertyValue)elements[i]).ArrayIndex = i;
        }

        /// <summary>The element written "[index]".</summary>
        public IECPropertyValue this[string accessString] => GetPropertyValue(accessString);

        public IECPropertyValue GetPropertyValue(string accessString) =>
            int.TryParse(accessString.Trim('[', ']'), out var index) && index >= 0 && index <= elements.Count ? this[index] : null;

        public IEnumerator<IECPropertyValue> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
