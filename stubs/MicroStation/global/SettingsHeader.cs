// Stand-in for the native MDL struct SettingsHeader (MicroStation native API): the general part of a Settings Manager (.stg) entry, used through pointers.
public unsafe struct SettingsHeader
{
    public uint validMask;
    public uint level;
    public int color;
    public int weight;
    public double lineScale;
    public fixed sbyte styleName[512];
    public fixed sbyte toolCommand[512];
}
