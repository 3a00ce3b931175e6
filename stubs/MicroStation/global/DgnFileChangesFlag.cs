// Stand-in for the native MDL enum DgnFileChangesFlag (MicroStation native API): which changes of a design file are to
// be processed.
public enum DgnFileChangesFlag
{
    DgnFileChangesFlag_None = 0,
    DgnFileChangesFlag_Changes = 1,
    DgnFileChangesFlag_All = 2,
}
