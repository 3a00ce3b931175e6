// Stand-in for Bentley.Internal.MicroStation.AngleFormat (MicroStation host API): how an angle is written (-1: the model's active setting).
namespace Bentley.Internal.MicroStation
{
    public enum AngleFormat
    {
        Active = -1, Degrees = 0, DegMin = 1, DegMinSec = 2, Gradians = 3, Radians = 4, Surveyors = 5,
    }
}
