// Stand-in for the native MDL struct dimSettings (MicroStation native API): the dimension part of a Settings Manager entry, used through pointers.
public unsafe struct dimSettings
{
    public uint validMask;
    public fixed sbyte name[512];
}
