// Stand-in for the native MDL struct ElementTemplate (MicroStation native API): a native element template, used only through pointers.
public struct ElementTemplate
{
}
