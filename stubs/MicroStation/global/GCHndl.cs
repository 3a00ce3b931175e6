// Stand-in for the native MDL struct GCHndl (MicroStation native API): a GC handle holder of C++/CLI glue, used only through pointers.
public struct GCHndl
{
}
