// Stand-in for Bentley.ECObjects.Schema.ECClass (EC framework): an in-memory EC class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public class ECClass : IECClass
    {
        readonly List<IECProperty> properties = new List<IECProperty>();
        string displayLabel;

        public ECClass(string name) : this(name, false) { }

        public ECClass(string name, IECClass baseClass, bool isStruct) : this(name, isStruct)
        {
            if (baseClass != null) BaseClasses = new[] { baseClass };
        }

        public ECClass(string name, bool isStruct)
        {
            Name = name;
            IsStruct = isStruct;
        }

        public string Name { get; }
        public string FullName => Schema == null ? Name : Schema.Name + ":" + Name;

        public string DisplayLabel
        {
            get { return displayLabel ?? Name; }
            set { displayLabel = value; }
        }

        public string Description { get; set; }

        /// <summary>Set when the class is added to a schema.</summary>
        public IECSchema Schema { get; internal set; }

        public bool IsStruct { get; }

        /// <summary>The property of that name, its own or inherited from a base class.</summary>
        public IECProperty this[string propertyName] =>
            properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.Ordinal))
            ?? BaseClasses.Select(b => b[propertyName]).FirstOrDefault(p => p != null);

        public void Add(IECProperty property)
        {
            if (properties.Any(p => p.Name == property.Name))
                throw new ArgumentException($"class {Name} already has a property {property.Name}");
            properties.Add(property);
            if (property is ECProperty ecProperty) ecProperty.ClassDefinition = this;
        }

        public IECInstance CreateInstance() => new StandaloneECInstance(this);

        /// <summary>Removes the class's own property of that name.</summary>
        public void Remove(string propertyName) => properties.RemoveAll(p => p.Name == propertyName);

        public IECClass[] BaseClasses { get; set; } = new IECClass[0];

        /// <summary>From the schema's isCustomAttributeClass / isDomainClass.</summary>
        public bool IsCustomAttribute { get; set; }
        public bool IsDomainClass { get; set; } = true;

        /// <summary>The custom attribute instances set on the class.</summary>
        public List<IECInstance> CustomAttributes { get; } = new List<IECInstance>();

        /// <summary>The inherited properties (those not redeclared here), then the class's own.</summary>
        public IEnumerator<IECProperty> GetEnumerator() =>
            BaseClasses.SelectMany(b => b).Where(p => !properties.Any(o => o.Name == p.Name)).GroupBy(p => p.Name).Select(g => g.First())
                .Concat(properties).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => FullName;
    }
}
