// Stand-in for Bentley.Internal.MicroStation.DgnAngles.AngleSpec (MicroStation host API): the angle formats offered in
// a format list (same numbers as AngleFormat; ParensNone and UseActiveSettings for "no override").
namespace Bentley.Internal.MicroStation.DgnAngles
{
    public enum AngleSpec
    {
        ParensNone = -2,
        UseActiveSettings = -1,
        DDdotDDDD = 0,
        DegMinutes = 1,
        DegMinSec = 2,
        Gradians = 3,
        Radians = 4,
        SurveyorsUnits = 5,
    }
}
