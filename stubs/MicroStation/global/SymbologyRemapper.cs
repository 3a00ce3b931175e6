// Stand-in for the native struct SymbologyRemapper (MicroStation element-template API): the symbology (level, colour,
// line style, weight) a template makes elements take; used only through pointers.
public unsafe struct SymbologyRemapper
{
    /// <summary>The level's name (a wide string the remapper's owner frees).</summary>
    public char* levelName;
    public int color;
    public int style;
    public int weight;
    /// <summary>Which of the values above are set (bit 0 level, 1 colour, 2 style, 3 weight).</summary>
    public uint remapMask;
}
