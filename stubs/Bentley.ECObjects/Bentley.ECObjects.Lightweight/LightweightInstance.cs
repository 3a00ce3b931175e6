// Stand-in for the EC framework's lightweight instance: the values of a lightweight class for one object (the
// instance data), read and written through the properties' types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightInstance : ECInstance, IECInstance
    {
        public LightweightInstance(LightweightClass classDefinition, object instanceData)
        {
            LightweightClass = classDefinition;
            InstanceData = instanceData;
            InstanceId = Guid.NewGuid().ToString();
        }

        public LightweightClass LightweightClass { get; }
        public IECClass ClassDefinition => LightweightClass;
        public System.Collections.Generic.IDictionary<string, object> ExtendedData { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public System.Collections.Generic.IDictionary<string, object> ExtendedDataValueSetter => ExtendedData;
        public object InstanceData { get; }
        /// <summary>For a member of a struct array, its index (the values are read with it); else -1.</summary>
        public int ArrayIndex { get; set; } = -1;
        /// <summary>For a member of a struct array, the array value holding it (null when not known).</summary>
        public IECArrayValue ArrayValue { get; set; }
        public string InstanceId { get; set; }
        public string GetAsString(string accessString) => GetPropertyValue(accessString)?.StringValue;
        public bool IsReadOnly { get; set; }
        public object ReferenceObject { get; set; }
        public IECNamed Enabler { get; set; }

        public event ECPropertyValueChangedHandler ECPropertyValueChanged;

        public IECPropertyValue this[string accessString] => GetPropertyValue(accessString);

        public IECPropertyValue FindPropertyValue(string accessString, bool includeNulls, bool includeStructs, bool includeArrays)
        {
            var value = GetPropertyValue(accessString);
            return value != null && (includeNulls || !value.IsNull) ? value : null;
        }

        public IECPropertyValue GetPropertyValue(string accessString)
        {
            var property = LightweightClass[accessString] as LightweightProperty;
            return property == null ? null : property.LightweightType is LightweightArrayType ? new LightweightArrayValue(this, property, ArrayIndex)
                : new LightweightPropertyValue(this, property, ArrayIndex);
        }

        internal void OnPropertyValueChanged(IECPropertyValue value) =>
            ECPropertyValueChanged?.Invoke(this, new ECPropertyValueChangedEventArgs(value));

        public object Clone() => new LightweightInstance(LightweightClass, InstanceData)
            { InstanceId = InstanceId, IsReadOnly = IsReadOnly, ReferenceObject = ReferenceObject, Enabler = Enabler };

        public IEnumerator<IECPropertyValue> GetEnumerator() =>
            LightweightClass.Select(p => GetPropertyValue(p.Name)).Where(v => v != null).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerator GetEnumerator(bool includeNulls) =>
            this.Where(v => includeNulls || !v.IsNull).GetEnumerator();

        public override string ToString() => LightweightClass.Name + " " + InstanceId;
    }
}
