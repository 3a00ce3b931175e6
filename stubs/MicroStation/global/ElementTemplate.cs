// Stand-in for the native MDL struct ElementTemplate (MicroStation native API): a native element template, used only through pointers.
public struct ElementTemplate
{
    /// <summary>GCHandle of the managed data-tree node the native template was made from.</summary>
    public System.IntPtr node;
}
