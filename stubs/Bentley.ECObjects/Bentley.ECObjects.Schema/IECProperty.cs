// Stand-in for Bentley.ECObjects.Schema.IECProperty (EC framework): a property of an EC class.
namespace Bentley.ECObjects.Schema
{
    public interface IECProperty
    {
        string Name { get; }
        /// <summary>The custom attribute instances set on the property.</summary>
        Bentley.ECObjects.Instance.IECInstance[] GetCustomAttributes();
        IECType Type { get; }
        IECClass ClassDefinition { get; }
        string DisplayLabel { get; set; }
        string Description { get; set; }
    }
}
