// Stand-in for Bentley.Ustn.Element.XAttributeChanges (native MicroStation dependency-handler struct: the XAttributes a
// change affected, used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct XAttributeChanges
    {
    }
}
