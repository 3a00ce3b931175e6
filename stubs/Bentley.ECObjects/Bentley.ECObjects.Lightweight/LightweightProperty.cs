// Stand-in for Bentley.ECObjects.Lightweight.LightweightProperty (EC framework): a property of a lightweight class; its
// type reads and writes the value, its property data tells the type's delegates which value is meant.
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightProperty : IECProperty
    {
        string displayLabel;

        public LightweightProperty(string name, IECLightweightType type, object propertyData)
        {
            Name = name;
            Type = type;
            PropertyData = propertyData;
        }

        public string Name { get; }
        public IECType Type { get; }
        public IECLightweightType LightweightType => (IECLightweightType)Type;
        public object PropertyData { get; }
        public IECClass ClassDefinition { get; internal set; }

        public string DisplayLabel
        {
            get { return displayLabel ?? Name; }
            set { displayLabel = value; }
        }

        public string Description { get; set; }

        /// <summary>The custom attribute instances set on the property.</summary>
        public System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> CustomAttributes { get; } = new System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>();
        public Bentley.ECObjects.Instance.IECInstance[] GetCustomAttributes() => CustomAttributes.ToArray();
        public bool IsReadOnly { get; set; }
        /// <summary>Sort priority in the pane (higher first).</summary>
        public int Priority { get; set; }
        public ReadOnlyDelegate IsReadOnlyDelegate { get; set; }

        public override string ToString() => Name;
    }
}
