// Stand-in for the native MDL struct ScopedString (MicroStation native API): a scoped string of C++/CLI glue (a GC handle of the managed string and its ANSI / wide copies), used through pointers.
public struct ScopedString
{
    public GCHndl gchnd;
    public int constructionFailed;
    public int ansiStrPtr;
    public int wStrPtr;
}
