// Stand-in for Bentley.ECObjects.Lightweight.LightweightProperty (EC framework): a property of a lightweight class; its
// type reads and writes the value, its property data tells the type's delegates which value is meant. An ECProperty
// (name, label, description, read-only, custom attributes).
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightProperty : ECProperty
    {
        public LightweightProperty(string name, IECLightweightType type, object propertyData) : base(name, type)
        {
            PropertyData = propertyData;
        }

        public IECLightweightType LightweightType => (IECLightweightType)Type;
        public object PropertyData { get; }

        /// <summary>Sort priority in the pane (higher first).</summary>
        public int Priority { get; set; }
        public ReadOnlyDelegate IsReadOnlyDelegate { get; set; }

        // The property-pane settings of the property (kept by Bentley.ECObjects.UI.ECPropertyPane; SetExtendedType: PropertyPaneExtensions).
        public void SetCategory(Bentley.ECObjects.Instance.IECInstance category) => Bentley.ECObjects.UI.ECPropertyPane.SetCategory(this, category);
        public void SetCategory(Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory category) => Bentley.ECObjects.UI.ECPropertyPane.SetCategory(this, category);
        public void SetPriority(int priority) => Bentley.ECObjects.UI.ECPropertyPane.SetPriority(this, priority);
        public void SetDWGPropertyName(string dwgName) => Bentley.ECObjects.UI.ECPropertyPane.SetDWGPropertyName(this, dwgName);

    }
}
