// Stand-in for the native MDL struct _dPoint3d (MicroStation native API), used only through pointers.
public struct _dPoint3d
{
    public double x;
    public double y;
    public double z;
}
