// Stand-in for Bentley.Internal.MicroStation.DgnAngles.AngleMode (MicroStation host API): how a direction is measured (-1: the model's active setting).
namespace Bentley.Internal.MicroStation.DgnAngles
{
    public enum AngleMode
    {
        Undefined = -1, Conventional = 0, Azimuth = 1, Bearing = 2,
    }
}
