// Stand-in for Bentley.Ustn.ElementRef (MicroStation native API, managed face): facts about an element reference.
// The stand-in's file position of an element is its id.
namespace Bentley.Ustn
{
    public static unsafe class ElementRef
    {
        public static uint GetFilePos(Bentley.IElementRef* elemRef) => elemRef == null ? 0 : (uint)elemRef->ElementId;
    }
}
