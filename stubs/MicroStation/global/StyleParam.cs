// Stand-in for the native MDL struct StyleParam (MicroStation native API): a line-style parameter block (modifiers and the values they set), used through pointers.
public struct StyleParam
{
    public StyleModifierBits modifiers;
    public uint flags;
    public double scale;
    public double dashScale;
    public double gapScale;
    public double startWidth;
    public double endWidth;
    public double shiftDistance;
    public double shiftFraction;
    public double height;
    public double maxWidth;
    public double orgWidth;
    public double phase;
    public double strokeScale;
}
