// Stand-in for the native MDL flags StyleModifierBits (MicroStation native API): which line-style modifiers a style parameter block sets.
[System.Flags]
public enum StyleModifierBits : uint
{
    centerPhase = 0x1,
    dashScale = 0x2,
    endWidth = 0x4,
    gapScale = 0x8,
    scale = 0x10,
    shiftDistance = 0x20,
    shiftFraction = 0x40,
    startWidth = 0x80,
}
