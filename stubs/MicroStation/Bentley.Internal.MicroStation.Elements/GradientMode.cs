// Stand-in for Bentley.Internal.MicroStation.Elements.GradientMode (MicroStation host API): gradient fill shapes of an
// element's fill (same values as Bentley.Internal.MicroStation.GradientMode).
namespace Bentley.Internal.MicroStation.Elements
{
    public enum GradientMode : byte
    {
        None = 0,
        Linear = 1,
        Curved = 2,
        Cylindrical = 3,
        Spherical = 4,
        Hemispherical = 5,
    }
}
