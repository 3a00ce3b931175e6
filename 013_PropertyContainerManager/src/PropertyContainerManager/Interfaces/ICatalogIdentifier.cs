namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Names the catalog instance a tool works with; raises CatalogInstanceNameChanged when it changes.
    /// </summary>
    public interface ICatalogIdentifier
    {
        event System.EventHandler<Bentley.ApplicationFramework.Events.CatalogInstanceNameChangedEventArgs> CatalogInstanceNameChanged;
    }
}
