// Stand-in for the native MDL struct DataNodeAccessor (MicroStation native API): a data-node accessor, used only through pointers
// (here naming the data node's element by id).
public struct DataNodeAccessor
{
    public ulong elementId;
}
