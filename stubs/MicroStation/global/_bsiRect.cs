// Stand-in for the native MDL struct _bsiRect (MicroStation native API): a screen rectangle, origin and corner.
public struct _bsiRect
{
    public int originX;
    public int originY;
    public int cornerX;
    public int cornerY;
}
