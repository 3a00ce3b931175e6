// Stand-in for the native enum CustomizationCondition (MicroStation customize API): the file and session events the
// host tells the customize code about.
public enum CustomizationCondition
{
    LOADED_DGN,
    NEW_ACTIVE_DGN,
    CLOSE_DGN,
    CLOSE_DGN_TEARDOWN,
    SHUTDOWN,
}
