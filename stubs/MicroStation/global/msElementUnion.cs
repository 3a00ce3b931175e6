// Stand-in for the native MDL union msElementUnion (MicroStation native API): the element data of an element
// descriptor, used only through pointers. Only the display properties word is read or written by the callers.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 128)]
public struct msElementUnion
{
    /// <summary>Display properties; bit 7 (0x80) is the invisible flag.</summary>
    [FieldOffset(40)] public ushort props;

    /// <summary>The element type (3 line, 4 line string, 27 B-spline curve, ...), read as the first word.</summary>
    [FieldOffset(0)] public ushort type;

    /// <summary>The header's second word; bit 0x1000 marks a graphics element.</summary>
    [FieldOffset(2)] public ushort hdrFlags;

    /// <summary>The persistent header: the element and the model it is stored in.</summary>
    [FieldOffset(48)] public PersistentHeader ph;

    /// <summary>The element header: its display header holds the element type (the first word).</summary>
    [FieldOffset(0)] public Elm_hdr hdr;

    /// <summary>B-spline curve flags; 0x20000 in the bits 0x1E0000 marks an interpolation curve.</summary>
    [FieldOffset(108)] public int curveFlags;
}
