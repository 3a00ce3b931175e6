// Stand-in for the native MDL struct listModel (MicroStation dialog API): a list model of rows of cells that list boxes
// show; used only through pointers. Here it holds its number of columns and a GC handle of its rows.
public struct listModel
{
    public int numColumns;
    /// <summary>GC handle of the rows (a List of string arrays).</summary>
    public System.IntPtr rows;
}
