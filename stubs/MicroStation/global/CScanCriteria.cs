// Stand-in for CScanCriteria (native MDL struct: scan criteria, used only through pointers).
public struct CScanCriteria
{
}
