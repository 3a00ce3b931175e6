namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Gives the names of the style definitions (text styles, dimension styles, ...) a style property may take.
    /// </summary>
    public interface IStyleDefinitionListProvider
    {
    }
}
