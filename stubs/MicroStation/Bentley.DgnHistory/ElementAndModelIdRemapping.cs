// Stand-in for the native class Bentley::DgnHistory::ElementAndModelIdRemapping (MicroStation native API): the table of
// element and model ids remapped by a history merge, used only through pointers.
namespace Bentley.DgnHistory
{
    public struct ElementAndModelIdRemapping
    {
    }
}
