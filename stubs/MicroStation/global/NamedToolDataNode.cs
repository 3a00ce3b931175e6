// Stand-in for the native struct NamedToolDataNode (MicroStation customize API): a tool-box / task node handed to
// native code, holding the managed data-tree node it was made from; used only through pointers.
public struct NamedToolDataNode
{
    public GcNodeRoot dataTreeNode;
}
