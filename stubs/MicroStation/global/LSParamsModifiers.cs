// Stand-in for the native MDL enum LSParamsModifiers (MicroStation native API): which line-style modifiers are set.
[System.Flags]
public enum LSParamsModifiers : uint
{
    Scale = 0x01,
    DashScale = 0x02,
    GapScale = 0x04,
    StartWidth = 0x08,
    EndWidth = 0x10,
    Distphase = 0x20,
    Fractphase = 0x40,
}
