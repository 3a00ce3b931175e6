// Stand-in for the native MDL struct Elm_hdr (MicroStation native API): the header of an element, read through
// msElementUnion; its display header holds the element type.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct Elm_hdr
{
    public Disp_hdr dhdr;
}
