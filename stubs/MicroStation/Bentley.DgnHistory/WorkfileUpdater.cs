// Stand-in for the native class Bentley::DgnHistory::WorkfileUpdater (MicroStation native API): applies a history
// merge to a work file; used only through pointers.
namespace Bentley.DgnHistory
{
    public struct WorkfileUpdater
    {
    }
}
