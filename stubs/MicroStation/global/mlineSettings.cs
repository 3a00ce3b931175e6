// Stand-in for the native MDL struct mlineSettings (MicroStation native API): the multi-line part of a Settings Manager entry, used through pointers.
public unsafe struct mlineSettings
{
    public fixed sbyte mlstyleName[512];
}
