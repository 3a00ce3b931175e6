// Stand-in for Bentley.Ustn.Element.RootsChangedBits (native MicroStation dependency-handler struct: which roots of a
// dependent changed, used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct RootsChangedBits
    {
    }
}
