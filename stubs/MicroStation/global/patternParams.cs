// Stand-in for the native MDL struct patternParams (MicroStation native API): pattern parameters, used only through
// pointers: the pattern's cell (a name), scale, angles and row/column spacing (in units of resolution).
public unsafe struct patternParams
{
    public double scale;
    public double angle1, angle2;
    public double space1, space2;
    /// <summary>The pattern cell's name, a wide string in native memory (null: no cell).</summary>
    public char* cellName;
}
