// Stand-in for the native MDL enum DgnSaveReasons (MicroStation native API): why a design file is saved.
public enum DgnSaveReasons
{
    DgnSaveReasons_None = 0,
    DgnSaveReasons_UserInitiated = 1,
    DgnSaveReasons_FileClose = 2,
    DgnSaveReasons_AutoSave = 3,
}
