// Stand-in for the native MDL struct ElementTemplate (MicroStation native API): a native element template, used only
// through pointers. As the C++/CLI glue lays it out: its vtable word, then (at byte 4) the GC handle of the managed
// data-tree node it was made from.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ElementTemplate
{
    public int vfptr;
    /// <summary>GC handle of the managed data-tree node the native template was made from.</summary>
    public el node;
}
