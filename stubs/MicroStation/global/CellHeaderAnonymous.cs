// Stand-in for CellHeaderAnonymous (native MDL struct: a cell header, used only through pointers).
public struct CellHeaderAnonymous
{
}
