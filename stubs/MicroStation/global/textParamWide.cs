// Stand-in for the native MDL struct textParamWide (MicroStation native API): text parameters (font, justification, spacing, flags), used through pointers.
public struct textParamWide
{
    public uint font;
    public int just;
    public double slant;
    public double lineSpacing;
    public int lineLength;
    public uint flags;
    public uint exFlags;
    public ushort overridesFromStyle;
}
