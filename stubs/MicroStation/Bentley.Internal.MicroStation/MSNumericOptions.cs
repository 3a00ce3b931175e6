// Stand-in for Bentley.Internal.MicroStation.MSNumericOptions (MicroStation host API): how a number is written.
namespace Bentley.Internal.MicroStation
{
    public enum MSNumericOptions
    {
        Active = -1, Decimal = 0, Fractional = 1, Scientific = 2,
    }
}
