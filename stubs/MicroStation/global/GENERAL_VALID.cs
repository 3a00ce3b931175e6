// Stand-in for the native MDL flags GENERAL_VALID (MicroStation native API): which general settings a Settings Manager entry holds.
[System.Flags]
public enum GENERAL_VALID : uint
{
    COLOR = 0x1,
    LEVEL = 0x2,
    LINE_SCALE = 0x4,
    STYLE = 0x8,
    TOOL_COMMAND = 0x10,
    WEIGHT = 0x20,
}
