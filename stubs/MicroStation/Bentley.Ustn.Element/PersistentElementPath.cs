// Stand-in for Bentley.Ustn.Element.PersistentElementPath (native MicroStation persistent element path, used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct PersistentElementPath
    {
    }
}
