namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Writes a property container's values to where they persist; returns whether it succeeded.
    /// </summary>
    public interface IPropertyContainerSerialization
    {
        bool Serialize();
    }
}
