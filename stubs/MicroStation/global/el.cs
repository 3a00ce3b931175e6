// Stand-in for the native struct "el" (a gcroot of the C++/CLI glue, decompiled name): the GC handle, as a 32-bit value,
// of the managed object a native wrapper holds; used only through pointers.
public struct el
{
    public int handle;
}
