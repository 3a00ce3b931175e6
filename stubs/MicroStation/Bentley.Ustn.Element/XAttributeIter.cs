// Stand-in for Bentley.Ustn.Element.XAttributeIter (native MicroStation iterator over an element's XAttributes, an
// XAttributeHandle that moves on; used only through pointers).
namespace Bentley.Ustn.Element
{
    public unsafe struct XAttributeIter
    {
        public XAttributeHandle handle;
    }
}
