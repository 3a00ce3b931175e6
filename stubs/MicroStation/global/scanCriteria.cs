// Stand-in for the native MDL struct scanCriteria (MicroStation native API): scan criteria, used only through pointers.
public struct scanCriteria
{
}
