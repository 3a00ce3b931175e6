// Stand-in for the native MDL enum MessageDestination (MicroStation native API): where a message is shown.
public enum MessageDestination
{
    MESSAGE_DEST_None = 0,
    None = MESSAGE_DEST_None,
    MESSAGE_DEST_MessageCenter = 1,
}
