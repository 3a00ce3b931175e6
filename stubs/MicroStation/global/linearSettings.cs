// Stand-in for the native MDL struct linearSettings (MicroStation native API): the linear part of a Settings Manager entry, used through pointers.
public struct linearSettings
{
    public uint validMask;
    public int area;
    public int fillstyle;
    public int fillcolor;
}
