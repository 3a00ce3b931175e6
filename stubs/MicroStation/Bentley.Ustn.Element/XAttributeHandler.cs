// Stand-in for Bentley.Ustn.Element.XAttributeHandler (native MicroStation base of XAttribute handlers, whose callbacks
// MicroStation calls; used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct XAttributeHandler
    {
    }
}
