// Stand-in for Bentley.MicroStation.StandardUnit (MicroStation units): the standard linear units, by number.
namespace Bentley.MicroStation
{
    public enum StandardUnit
    {
        None = 0,
        LinearMiles,
        LinearYards,
        LinearFeet,
        LinearInches,
        LinearMils,
        LinearMicroinches,
        LinearKilometers,
        LinearMeters,
        LinearCentimeters,
        LinearMillimeters,
        LinearMicrometers,
    }
}
