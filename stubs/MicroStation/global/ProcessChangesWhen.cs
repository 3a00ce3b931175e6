// Stand-in for the native MDL enum ProcessChangesWhen (MicroStation native API): when a design file's application data
// is asked to process the file's changes.
public enum ProcessChangesWhen
{
    ProcessChangesWhen_Save = 0,
    ProcessChangesWhen_Compress = 1,
    ProcessChangesWhen_Close = 2,
}
