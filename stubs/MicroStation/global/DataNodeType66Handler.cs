// Stand-in for the native class DataNodeType66Handler (MicroStation templates, C++): the handler of the type-66
// elements that hold customize data-tree nodes; built in memory the caller allocates (placement construction).
public unsafe struct DataNodeType66Handler
{
    public int vtable, minorId, flags;

    public static DataNodeType66Handler* PlacementCtor(DataNodeType66Handler* memory)
    {
        *memory = new DataNodeType66Handler { minorId = 66 };
        return memory;
    }
}
