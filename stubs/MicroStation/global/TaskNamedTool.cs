// Stand-in for the native struct TaskNamedTool (MicroStation customize API): a NamedTool entry handed to native code,
// holding the managed data-tree node it was made from; used only through pointers.
public struct TaskNamedTool
{
    public GcNodeRoot nodeRoot;
}
