namespace Bentley.MicroStation.Templates.Support
{
    // The feature aspects of the templates' material support, as ids of the product's feature aspects.
    public enum BMAspectID : uint
    {
        OptionalMaterialAttachment = 100,
    }
}
