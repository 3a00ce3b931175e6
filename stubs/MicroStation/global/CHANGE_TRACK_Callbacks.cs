// Stand-in for the native MDL enum CHANGE_TRACK_Callbacks (MicroStation native API): which change-track callback
// mdlChangeTrack_setFunction sets.
public enum CHANGE_TRACK_Callbacks
{
    Changed = 0,
    UndoRedo = 1,
    Mark = 2,
    UndoRedoFinished = 3,
    XAttributeChanged = 4,
    XAttributeUndoRedo = 5,
}
