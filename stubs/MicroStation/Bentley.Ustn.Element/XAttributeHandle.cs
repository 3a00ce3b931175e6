// Stand-in for Bentley.Ustn.Element.XAttributeHandle (native MicroStation XAttribute handle, used only through pointers).
namespace Bentley.Ustn.Element
{
    public unsafe struct XAttributeHandle
    {
        /// <summary>The element the XAttribute is on.</summary>
        public Bentley.IElementRef* elRef;

        /// <summary>The native node of the XAttribute in its element's list, used only through pointers.</summary>
        public struct Node
        {
        }
    }
}
