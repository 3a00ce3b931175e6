// Stand-in for Bentley.Internal.MicroStation.LineStyleID (MicroStation host API): line style numbers; 0..7 are the
// standard codes, other non-negative numbers are custom styles.
namespace Bentley.Internal.MicroStation
{
    public enum LineStyleID
    {
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        InvalidStyle = -1,
        StyleByLevel = 0x7fffffff,
        StyleByCell = 0x7fffff00,
    }
}
