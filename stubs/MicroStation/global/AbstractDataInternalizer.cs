// Stand-in for the native class AbstractDataInternalizer (Bentley library): a reader over a byte buffer, used only through
// pointers; mixed-mode code reads its cursor at offset 8, so the struct keeps the buffer start, end and cursor there.
public unsafe struct AbstractDataInternalizer
{
    public void* vtable;
    public byte* cursor;
    public byte* end;
}
