// Stand-in for the native MDL struct valuedescr (MicroStation native API): a typed value (type code, and the value
// in the member of data that the code names), used through pointers.
using System.Runtime.InteropServices;

public struct valuedescr
{
    public int type;
    public Data data;

    [StructLayout(LayoutKind.Explicit)]
    public struct Data
    {
        [FieldOffset(0)] public int int4;
        [FieldOffset(0)] public double double8;
        [FieldOffset(0)] public System.IntPtr pointer;
    }
}
