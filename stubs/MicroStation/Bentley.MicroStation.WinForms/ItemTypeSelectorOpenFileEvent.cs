// Stand-in for Bentley.MicroStation.WinForms.ItemTypeSelectorOpenFileEvent: the item-type selector's "open a file of
// item types" request.
namespace Bentley.MicroStation.WinForms
{
    public class ItemTypeSelectorOpenFileEvent : ItemTypeSelectorEvent
    {
    }
}
