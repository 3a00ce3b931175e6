// Stand-in for the native MDL struct TransElemDescr (a transient element's descriptor); used only through pointers.
public struct TransElemDescr
{
}
