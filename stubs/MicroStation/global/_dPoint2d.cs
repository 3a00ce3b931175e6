// Stand-in for the native MDL struct _dPoint2d (MicroStation native API): a 2-d point, used through pointers.
public struct _dPoint2d
{
    public double x;
    public double y;
}
