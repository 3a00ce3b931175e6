// Stand-in for the native MDL struct guidialog (MicroStation native API), used only through pointers.
public struct guidialog
{
}
