// Stand-in for Bentley.ECObjects.UI.IECContextMenuEntry (EC framework UI): an entry of a property control's context menu.
namespace Bentley.ECObjects.UI
{
    public interface IECContextMenuEntry
    {
        string Text { get; }
    }
}
