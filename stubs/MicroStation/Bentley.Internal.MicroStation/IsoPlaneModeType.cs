// Stand-in for Bentley.Internal.MicroStation.IsoPlaneModeType (MicroStation host API): the setting's values, cast from/to int by the callers.
namespace Bentley.Internal.MicroStation
{
    public enum IsoPlaneModeType
    {
    }
}
