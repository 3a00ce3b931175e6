// Stand-in for Bentley.ECObjects.Lightweight.LightweightClass (EC framework): a class of lightweight properties; its
// instances hold no values but read and write those of the object they are created for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightClass : IECClass, IECLightweightType
    {
        readonly List<IECProperty> properties = new List<IECProperty>();
        string displayLabel;

        public LightweightClass(string name) { Name = name; }

        public LightweightClass(string name, bool isStruct) : this(name) { IsStruct = isStruct; }

        /// <summary>A class deriving from another: it starts with the base class's properties.</summary>
        public LightweightClass(string name, LightweightClass baseClass) : this(name)
        {
            BaseClasses = new IECClass[] { baseClass };
            properties.AddRange(baseClass);
        }

        public string Name { get; }
        public string FullName => Schema == null ? Name : Schema.Name + ":" + Name;

        public string DisplayLabel
        {
            get { return displayLabel ?? Name; }
            set { displayLabel = value; }
        }

        public string Description { get; set; }
        public bool IsStruct { get; }
        public IECClass[] BaseClasses { get; set; } = new IECClass[0];

        /// <summary>The schema the class belongs to: the first one that holds it.</summary>
        public IECSchema Schema { get { return m_schema; } set { m_schema = value; } }
        protected IECSchema m_schema;

        /// <summary>Asked for each value before a write, unless the property has its own.</summary>
        public ReadOnlyDelegate IsReadOnlyDelegate { get; set; }

        public IECProperty this[string propertyName] =>
            properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.Ordinal));

        // A property added again under its name replaces the earlier one (the level-mask enabler refills its class
        // with the current levels each time it is asked for it).
        public void Add(IECProperty property)
        {
            var earlier = this[property.Name];
            if (earlier != null) properties[properties.IndexOf(earlier)] = property;
            else properties.Add(property);
            if (property is LightweightProperty lightweight) lightweight.ClassDefinition = this;
        }

        public IECInstance CreateInstance() => CreateInstance(null);

        /// <summary>An instance presenting the given object.</summary>
        public virtual IECInstance CreateInstance(object instanceData) => new LightweightInstance(this, instanceData);

        // Used as the type of a struct property: the value is an instance of this class over the same object.
        public Type NativeCLRType => typeof(IECInstance);
        public IsNullDelegate IsNullDelegate { get; set; }
        public object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            new LightweightInstance(this, instanceData) { ArrayIndex = arrayIndex };
        public string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) =>
            string.Join(", ", ((IECInstance)GetNativeValue(instanceData, propertyData, arrayIndex, propVal)).Select(v => v.StringValue));
        public int GetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) => throw new ECObjectsException.ReadOnly(propVal);
        public double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) => throw new ECObjectsException.ReadOnly(propVal);
        public void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value) => throw new ECObjectsException.ReadOnly(propVal);
        public void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value) => throw new ECObjectsException.ReadOnly(propVal);
        public void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value) => throw new ECObjectsException.ReadOnly(propVal);
        public void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value) => throw new ECObjectsException.ReadOnly(propVal);

        public IEnumerator<IECProperty> GetEnumerator() => properties.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => FullName;
    }
}
