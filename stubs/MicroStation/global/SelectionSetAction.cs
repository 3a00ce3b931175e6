// Stand-in for SelectionSetAction (native MDL enum: what changed in the selection set).
public enum SelectionSetAction
{
    ADD,
    REMOVE,
    CLEAR_ALL,
    PURGE_CONTENTS,
    PURGE_CONTENTS_LEAVE,
}
