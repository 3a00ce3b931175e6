// Stand-in for copyContext (native MDL struct: the context of an element copy between models, used only through pointers).
public struct copyContext
{
}
