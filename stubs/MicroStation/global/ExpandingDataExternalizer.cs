// Stand-in for the native class ExpandingDataExternalizer (Bentley data externalizer): a growing byte buffer native
// code writes data into; used only through pointers.
public struct ExpandingDataExternalizer
{
}
