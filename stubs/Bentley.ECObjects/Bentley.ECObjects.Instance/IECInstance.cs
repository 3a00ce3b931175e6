// Stand-in for Bentley.ECObjects.Instance.IECInstance (EC framework): an instance of an EC class with its values.
using System;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public interface IECInstance : IECValueContainer, IECNamedValueContainer, ICloneable
    {
        IECClass ClassDefinition { get; }
        /// <summary>Data kept with the instance that is no property value (read).</summary>
        System.Collections.Generic.IDictionary<string, object> ExtendedData { get; }
        /// <summary>The same data, to add to.</summary>
        System.Collections.Generic.IDictionary<string, object> ExtendedDataValueSetter { get; }
        /// <summary>The value of that property, or null when the class has no such property.</summary>
        IECPropertyValue FindPropertyValue(string accessString, bool includeNulls, bool includeStructs, bool includeArrays);
        string InstanceId { get; set; }
        /// <summary>The value at that access string as text, or null when the class has no such property.</summary>
        string GetAsString(string accessString);
        bool IsReadOnly { get; set; }
        /// <summary>Raised after a property value of the instance changes.</summary>
        event ECPropertyValueChangedHandler ECPropertyValueChanged;
        /// <summary>The object the instance presents (an element, a model, a file ...), set by whoever made it.</summary>
        object ReferenceObject { get; set; }
        /// <summary>The property enabler that made the instance.</summary>
        IECNamed Enabler { get; set; }
    }
}
