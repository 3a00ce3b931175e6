// Stand-in for the native struct Bentley::CacheElem (MicroStation native API): an element as held in a model's cache,
// used only through pointers.
namespace Bentley
{
    public struct CacheElem
    {
    }
}
