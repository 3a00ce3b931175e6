// Stand-in for the native MDL flags LINESTYLE_VALID (MicroStation native API): which linear settings a Settings Manager entry holds.
[System.Flags]
public enum LINESTYLE_VALID : uint
{
    ALTFILLCOLOR = 0x1,
    AREA = 0x2,
    FILL = 0x4,
}
