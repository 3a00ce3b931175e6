// Stand-in for the native MDL struct viewflags (MicroStation native API), used only through pointers.
public struct viewflags
{
}
