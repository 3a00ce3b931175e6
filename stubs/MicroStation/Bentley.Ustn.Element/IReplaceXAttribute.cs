// Stand-in for Bentley.Ustn.Element.IReplaceXAttribute (native MicroStation interface through which an XAttribute
// handler replaces an XAttribute while an element is copied; used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct IReplaceXAttribute
    {
    }
}
