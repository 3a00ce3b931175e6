// Stand-in for referenceFile (native MDL struct: a reference attachment, used only through pointers).
public struct referenceFile
{
}
