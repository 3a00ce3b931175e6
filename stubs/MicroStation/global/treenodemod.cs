// Stand-in for the native MDL struct treenodemod (MicroStation native API): a modification of a menu tree node (kind, position, and the menu or menu item it adds), used through pointers.
using System.Runtime.InteropServices;

public unsafe struct treenodemod
{
    public int modType;
    public int after;
    public Data data;

    [StructLayout(LayoutKind.Explicit)]
    public struct Data
    {
        [FieldOffset(0)] public menudata* menu;
        [FieldOffset(0)] public menuitemdata* menuItem;
    }
}
