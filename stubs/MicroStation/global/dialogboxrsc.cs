// Stand-in for the native MDL struct dialogboxrsc (MicroStation native API), used only through pointers.
public struct dialogboxrsc
{
}
