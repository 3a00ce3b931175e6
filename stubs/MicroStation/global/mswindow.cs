// Stand-in for the native MDL struct mswindow (MicroStation native API), used only through pointers.
public struct mswindow
{
}
