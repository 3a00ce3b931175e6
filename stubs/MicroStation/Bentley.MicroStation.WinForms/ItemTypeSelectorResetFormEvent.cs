// Stand-in for Bentley.MicroStation.WinForms.ItemTypeSelectorResetFormEvent: the item-type selector's "show the
// original item types again" request.
namespace Bentley.MicroStation.WinForms
{
    public class ItemTypeSelectorResetFormEvent : ItemTypeSelectorEvent
    {
    }
}
