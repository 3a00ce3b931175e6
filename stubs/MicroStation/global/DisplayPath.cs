// Stand-in for the native MDL struct DisplayPath (a path of element refs from a model to an element); used only
// through pointers.
public struct DisplayPath
{
}
