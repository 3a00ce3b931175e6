// Stand-in for the native Building Mechanical struct bmendletdata: a component end (its size and shape) and its frame.
public struct bmendletdata
{
    public EndData endData;
    public rotMatrix matrix;
    public _dPoint3d origin;
}
