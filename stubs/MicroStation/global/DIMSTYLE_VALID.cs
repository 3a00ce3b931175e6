// Stand-in for the native MDL flags DIMSTYLE_VALID (MicroStation native API): which dimension settings a Settings Manager entry holds.
[System.Flags]
public enum DIMSTYLE_VALID : uint
{
    PROP = 0x1,
}
