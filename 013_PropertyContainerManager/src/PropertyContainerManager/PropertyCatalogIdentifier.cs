/*
 * Holds a catalog name and raises CatalogInstanceNameChanged with the new name whenever the name
 * is assigned. PropertyContainerManager subscribes to this event and relays it.
 */
namespace Bentley.ApplicationFramework
{
    public class PropertyCatalogIdentifier: Bentley.ApplicationFramework.Interfaces.ICatalogIdentifier
    {
        private string _catalogName;

        public virtual event System.EventHandler<Bentley.ApplicationFramework.Events.CatalogInstanceNameChangedEventArgs> CatalogInstanceNameChanged;

        public PropertyCatalogIdentifier() { }

        private void SendCatalogInstanceChangedEvent(string catalogInstanceName)
        {
            if (CatalogInstanceNameChanged != null)
                CatalogInstanceNameChanged(this, new Bentley.ApplicationFramework.Events.CatalogInstanceNameChangedEventArgs(catalogInstanceName));
        }

        public string CatalogName
        {
            get
            { return _catalogName; }

            // The event fires on every assignment, including when the value is unchanged or null.
            set
            {
                _catalogName = value;

                SendCatalogInstanceChangedEvent(_catalogName);
            }
        }
    }
}
