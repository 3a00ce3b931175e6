// Stand-in for CHANGE_TRACK_Action (native MDL enum: the action a change-tracking callback reports).
public enum CHANGE_TRACK_Action
{
    Delete = 1,
    Add = 2,
    Modify = 3,
}
