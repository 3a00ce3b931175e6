// Stand-in for changeTrackInfo (native MDL struct: change-tracking information of a transaction, used only through pointers).
public struct changeTrackInfo
{
}
