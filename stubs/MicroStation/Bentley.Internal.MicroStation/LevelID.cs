// Stand-in for Bentley.Internal.MicroStation.LevelID (MicroStation host API): a level's id in the level table.
namespace Bentley.Internal.MicroStation
{
    public enum LevelID : uint
    {
    }
}
