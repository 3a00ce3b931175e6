// Stand-in for the native class DataLoader (Bentley library): a buffer of loaded data (its size, the start and end of
// its bytes, and whether it owns them), used only through pointers.
public unsafe struct DataLoader
{
    public int size;
    public byte* start;
    public byte* end;
    public int ownsData;
}
