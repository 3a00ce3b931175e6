// Stand-in for the native MDL flags CELLSTYLE_VALID (MicroStation native API): which cell settings a Settings Manager entry holds.
[System.Flags]
public enum CELLSTYLE_VALID : uint
{
    ANGLE = 0x1,
    ANNOTATIONSCALE = 0x2,
    LIBRARY = 0x4,
    NAMES = 0x8,
    PROP = 0x10,
    SCALE = 0x20,
    TRUESCALE = 0x40,
}
