// Stand-in for the native MDL struct DataNodeAccessor (MicroStation native API): a data-node accessor, used only through pointers.
public struct DataNodeAccessor
{
}
