// Stand-in for the native class Bentley::HeapZone (MicroStation native API): a cache's memory zone that element app data
// is allocated from, used only through pointers.
namespace Bentley
{
    public struct HeapZone
    {
    }
}
