// Stand-in for NamedGroup (native MDL struct: a named group, used only through pointers).
public struct NamedGroup
{
}
