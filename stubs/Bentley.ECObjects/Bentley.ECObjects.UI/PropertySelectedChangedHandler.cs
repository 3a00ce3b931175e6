// Stand-in for Bentley.ECObjects.UI.PropertySelectedChangedHandler (EC framework UI): raised by a property pane in
// selection mode when the selected property changes.
namespace Bentley.ECObjects.UI
{
    public delegate void PropertySelectedChangedHandler(object sender, System.EventArgs args);
}
