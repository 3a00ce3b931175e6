// Stand-in for the native MDL struct elementfillcolordata (MicroStation native API): the fill colour of an element, with its gradient, used through pointers.
public struct elementfillcolordata
{
    public int displayMode;
    public double gradientAngle;
    public ushort gradientFlags;
    public short gradientNumKeys;
    public double gradientShift;
    public double gradientTint;
}
