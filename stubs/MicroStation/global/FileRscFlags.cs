// Stand-in for FileRscFlags (native MDL enum: flags of a resource-file change).
public enum FileRscFlags
{
}
