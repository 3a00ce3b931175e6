// Stand-in for Bentley.Internal.MicroStation.Weight (MicroStation host API): special line weight values.
namespace Bentley.Internal.MicroStation
{
    public enum Weight
    {
        InvalidWeight = -1,
        MaximumLineWeights = 32,
        WeightByCell = 0xfe,
        WeightByLevel = 0xff,
    }
}
