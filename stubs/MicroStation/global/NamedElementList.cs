// Stand-in for NamedElementList (native MDL struct: a named element list, used only through pointers).
public struct NamedElementList
{
}
