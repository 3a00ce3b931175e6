// Stand-in for the native MDL struct tfbreplist (MicroStation host), only passed by pointer.
public struct tfbreplist
{
}
