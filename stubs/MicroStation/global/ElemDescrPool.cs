// Stand-in for the native MDL struct ElemDescrPool (MicroStation native API), used only through pointers.
public struct ElemDescrPool
{
}
