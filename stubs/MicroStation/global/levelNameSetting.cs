// Stand-in for the native MDL struct levelNameSetting (MicroStation native API): the level name of a Settings Manager entry, used through pointers.
public unsafe struct levelNameSetting
{
    public fixed char levelName[512];
}
