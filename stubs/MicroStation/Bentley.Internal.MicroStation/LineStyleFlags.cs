// Stand-in for Bentley.Internal.MicroStation.LineStyleFlags (MicroStation host API): the modifier bits of
// LineStyleParams.modifiers (the low ones as LSParamsModifiers); the pairs of names are the same bit.
using System;

namespace Bentley.Internal.MicroStation
{
    [Flags]
    public enum LineStyleFlags : uint
    {
        SCALE = 0x01,
        DASH_SCALE = 0x02,
        GAP_SCALE = 0x04,
        START_WIDTH = 0x08, PHYSICAL_START_WIDTH = 0x08,
        END_WIDTH = 0x10, PHYSICAL_END_WIDTH = 0x10,
        DIST_PHASE = 0x20, DISTANCE_PHASE = 0x20,
        FRACT_PHASE = 0x40, FRACTION_PHASE = 0x40,
        CENTERED_PHASE = 0x80,
        CORNER_BREAK = 0x100,
        NO_COSMETIC_BREAK = 0x200,
        TRUE_WIDTH = 0x400, UOR_WIDTH = 0x400,
    }
}
