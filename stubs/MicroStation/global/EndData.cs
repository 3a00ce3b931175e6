// Stand-in for the native Building Mechanical struct EndData: the size and shape of a component end.
public struct EndData
{
    public int endShape;
    public double width;
    public double depth;
}
