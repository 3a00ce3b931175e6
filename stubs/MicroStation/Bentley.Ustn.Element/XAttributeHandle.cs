// Stand-in for Bentley.Ustn.Element.XAttributeHandle (native MicroStation XAttribute handle, used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct XAttributeHandle
    {
    }
}
