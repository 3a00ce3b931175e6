// Stand-in for Bentley.ECObjects.Schema.ECProperty (EC framework): an in-memory EC property.
namespace Bentley.ECObjects.Schema
{
    public class ECProperty : IECProperty
    {
        string displayLabel;

        public ECProperty(string name, IECType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public IECType Type { get; }

        /// <summary>The class the property was added to.</summary>
        public IECClass ClassDefinition { get; internal set; }

        public string DisplayLabel
        {
            get { return displayLabel ?? Name; }
            set { displayLabel = value; }
        }

        public string Description { get; set; }

        /// <summary>From the schema's readOnly.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>The least value the property takes (null: no least value).</summary>
        public object MinimumValue { get; set; }

        /// <summary>The custom attribute instances set on the property.</summary>
        public System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> CustomAttributes { get; } = new System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>();
        public Bentley.ECObjects.Instance.IECInstance[] GetCustomAttributes() => CustomAttributes.ToArray();

        public override string ToString() => Name;
    }
}
