// Stand-in for CHANGE_TRACK_Source (native MDL enum: where a tracked change comes from).
public enum CHANGE_TRACK_Source
{
    Unknown = 0,
}
