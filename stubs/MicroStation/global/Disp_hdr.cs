// Stand-in for the native MDL display header of an element (MicroStation native API): the element type and size.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct Disp_hdr
{
    public ushort type;
    /// <summary>The element's size in words after the first two (the header's second word).</summary>
    public ushort wrdLength;
}
