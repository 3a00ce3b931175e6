// Stand-in for the native MDL struct cellSettings (MicroStation native API): the cell part of a Settings Manager entry, used through pointers.
public unsafe struct cellSettings
{
    public uint validMask;
    public double cellAngle;
    public fixed double scale[3];
    public fixed sbyte library[512];
    public sbyte* nameString;
    public int terminator;
}
