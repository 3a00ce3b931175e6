// Stand-in for the native MDL struct XAttributeHandlerId (MicroStation native API): an XAttribute handler id, used only through pointers.
public struct XAttributeHandlerId
{
    public ushort majorId;
    public ushort minorId;
}
