// Stand-in for the native enum Bentley::ElemRefChangeReason (MicroStation native API): why an element's app data is told
// to refresh.
namespace Bentley
{
    public enum ElemRefChangeReason
    {
        ELEMREF_CHANGE_REASON_Delete = 0,
        ELEMREF_CHANGE_REASON_Modify = 1,
        ELEMREF_CHANGE_REASON_ClearQVData = 2,
        ELEMREF_CHANGE_REASON_MovedToNewElemRef = 3,
    }
}
