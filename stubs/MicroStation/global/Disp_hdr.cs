// Stand-in for the native MDL display header of an element (MicroStation native API): the element type.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct Disp_hdr
{
    public ushort type;
}
