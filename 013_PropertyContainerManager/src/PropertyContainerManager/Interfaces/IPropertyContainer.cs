namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Holds the property values a tool edits; raises PropertyValueChanged when one changes.
    /// </summary>
    public interface IPropertyContainer
    {
        event System.EventHandler<Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs> PropertyValueChanged;

        Bentley.ApplicationFramework.Interfaces.IPropertyContainerSerialization Serialization { get; }
    }
}
