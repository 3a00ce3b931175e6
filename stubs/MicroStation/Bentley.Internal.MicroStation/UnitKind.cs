// Stand-in for Bentley.Internal.MicroStation.UnitKind (MicroStation host API): which working units a list is for.
namespace Bentley.Internal.MicroStation
{
    public enum UnitKind
    {
        Master = 0,
        Sub = 1,
    }
}
