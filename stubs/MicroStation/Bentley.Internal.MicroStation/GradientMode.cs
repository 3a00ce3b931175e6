// Stand-in for Bentley.Internal.MicroStation.GradientMode (MicroStation host API): gradient fill shapes.
namespace Bentley.Internal.MicroStation
{
    public enum GradientMode
    {
        None = 0,
        Linear = 1,
        Curved = 2,
        Cylindrical = 3,
        Spherical = 4,
        Hemispherical = 5,
    }
}
