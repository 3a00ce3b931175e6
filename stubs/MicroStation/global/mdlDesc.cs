// Stand-in for the native MDL struct mdlDesc (MicroStation native API), used only through pointers.
public struct mdlDesc
{
}
