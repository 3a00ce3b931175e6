// Stand-in for Bentley.Internal.MicroStation.DgnLinearFormatOption (MicroStation host API): how a distance's number is written.
namespace Bentley.Internal.MicroStation
{
    public enum DgnLinearFormatOption
    {
        Null = -2, Active = -1, Decimal = 0, Fractional = 1, Scientific = 2, Engineering = 3,
    }
}
