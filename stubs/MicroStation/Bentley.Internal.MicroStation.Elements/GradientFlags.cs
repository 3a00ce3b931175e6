// Stand-in for Bentley.Internal.MicroStation.Elements.GradientFlags (MicroStation host API): gradient fill options.
using System;

namespace Bentley.Internal.MicroStation.Elements
{
    [Flags]
    public enum GradientFlags : byte
    {
        None = 0,
        Invert = 1,
        Outline = 2,
    }
}
