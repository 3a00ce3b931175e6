// Stand-in for Bentley.Print.MicroStationEngineOptions (MicroStation print library): options a worker MicroStation
// needs. No member is used in the repository.
namespace Bentley.Print
{
    [System.Flags]
    public enum MicroStationEngineOptions
    {
    }
}
