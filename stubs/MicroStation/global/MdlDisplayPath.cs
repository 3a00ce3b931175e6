// Stand-in for the native MDL struct MdlDisplayPath (MicroStation native API), used only through pointers.
public struct MdlDisplayPath
{
}
