// Stand-in for Bentley.ECObjects.Instance.CalculatedPropertyState (EC framework): whether a calculated value is
// recalculated when read.
namespace Bentley.ECObjects.Instance
{
    public enum CalculatedPropertyState
    {
        Calculated,
        PreCalculated,
        Dirty,
        NeedsCalculation,
    }
}
