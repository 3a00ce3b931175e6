// Stand-in for the native struct Bentley.Ustn.HitPath (MicroStation native API), used only through pointers: the
// element a locate hit.
namespace Bentley.Ustn
{
    public unsafe struct HitPath
    {
        public Bentley.IElementRef* elementRef;
    }
}
