// Stand-in for the EC framework's in-memory instance: created by IECClass.CreateInstance, one value per property of
// its class, each made on first access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class StandaloneECInstance : ECInstance, IECInstance, Bentley.Collections.IExtendable
    {
        readonly Dictionary<string, ECPropertyValue> values = new Dictionary<string, ECPropertyValue>();

        public StandaloneECInstance(IECClass classDefinition)
        {
            ClassDefinition = classDefinition;
            InstanceId = Guid.NewGuid().ToString();
        }

        public IECClass ClassDefinition { get; }
        public IDictionary<string, object> ExtendedData { get; } = new Dictionary<string, object>();
        public IDictionary<string, object> ExtendedDataValueSetter => ExtendedData;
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
            if (values.TryGetValue(accessString, out var value)) return value;
            var dot = accessString.IndexOf('.');
            if (dot > 0 && ClassDefinition[accessString] == null)
                return (GetPropertyValue(accessString.Substring(0, dot)) as IECStructValue)?.GetPropertyValue(accessString.Substring(dot + 1));
            var property = ClassDefinition[accessString];
            if (property == null) return null;
            value = property.Type is ECArrayType ? new ECArrayValue(this, property)
                : property.Type is IECClass structClass && structClass.IsStruct ? new ECStructValue(this, property)
                : new ECPropertyValue(this, property);
            values[accessString] = value;
            return value;
        }

        internal void OnPropertyValueChanged(ECPropertyValue value) =>
            ECPropertyValueChanged?.Invoke(this, new ECPropertyValueChangedEventArgs(value));

        /// <summary>A copy with the same id and values (those of struct members and arrays too) and no event handlers.</summary>
        public object Clone()
        {
            var copy = new StandaloneECInstance(ClassDefinition) { InstanceId = InstanceId };
            foreach (var value in values.Values.Where(v => !v.IsNull))
                copy.GetPropertyValue(value.AccessString).NativeValue = value.NativeValue;
            foreach (var value in values.Values.OfType<ECStructValue>())
                foreach (var member in value.Where(m => !m.IsNull && !(m is IECStructValue)))
                    copy.GetPropertyValue(value.AccessString + "." + member.Property.Name).NativeValue = member.NativeValue;
            foreach (var array in values.Values.OfType<ECArrayValue>())
                for (int index = 0; index < array.Count; index++)
                {
                    var target = ((ECArrayValue)copy.GetPropertyValue(array.AccessString))[index];
                    if (array[index] is IECStructValue element)
                        foreach (var member in element.Where(m => !m.IsNull && !(m is IECStructValue)))
                            ((IECStructValue)target).GetPropertyValue(member.Property.Name).NativeValue = member.NativeValue;
                    else if (!array[index].IsNull) target.NativeValue = array[index].NativeValue;
                }
            copy.IsReadOnly = IsReadOnly;
            return copy;
        }

        public IEnumerator<IECPropertyValue> GetEnumerator() =>
            ClassDefinition.Select(p => GetPropertyValue(p.Name)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerator GetEnumerator(bool includeNulls) =>
            this.Where(v => includeNulls || !v.IsNull).GetEnumerator();

        public override string ToString() => ClassDefinition.Name + " " + InstanceId;
    }
}
