// Stand-in for the persistent header of a native element (MicroStation native API): the element reference and the
// model ref it is stored in, read through msElementUnion.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct PersistentHeader
{
    public Bentley.IElementRef* This;
    public Bentley.Ustn.DgnModelRef* Model;
}
