// Stand-in for the native enum Bentley::DgnHistory::ElementChangeType (MicroStation native API): how a history change
// affected an element.
namespace Bentley.DgnHistory
{
    public enum ElementChangeType
    {
        ELEMENT_CHANGE_TYPE_Add = 0,
        ELEMENT_CHANGE_TYPE_Delete = 1,
        ELEMENT_CHANGE_TYPE_Modify = 2,
    }
}
