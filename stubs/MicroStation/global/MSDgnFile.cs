// Stand-in for MSDgnFile (native MDL struct: an open design file of the host, used only through pointers).
public struct MSDgnFile
{
}
