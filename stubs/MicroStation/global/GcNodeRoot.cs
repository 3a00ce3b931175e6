// Stand-in for the native struct GcNodeRoot (MicroStation customize API, a gcroot of C++/CLI glue): the GC handle of a
// managed data-tree node, used through pointers.
public unsafe struct GcNodeRoot
{
    public void* handle;
}
