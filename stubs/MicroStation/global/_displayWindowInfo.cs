// Stand-in for the native MDL struct _displayWindowInfo (MicroStation render API): the display window settings of the
// renderer; used only through pointers.
public struct _displayWindowInfo
{
    public double filteredViewWidth;
    public double filteredViewHeight;
}
