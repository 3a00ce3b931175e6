// Stand-in for Bentley.Internal.MicroStation.LevelIDs (MicroStation host API): the reserved level ids of non-graphic
// elements: table entries sit on the level of their table (MicroStation's LEVEL_*_TABLE ids).
namespace Bentley.Internal.MicroStation
{
    public static class LevelIDs
    {
        public const LevelID ApplicationInfo = (LevelID)0xFFFFFFF0;

        public static class Tables
        {
            public const LevelID Level = (LevelID)0xFFFFFFF1;
            public const LevelID TextStyle = (LevelID)0xFFFFFFF2;
            public const LevelID DimensionStyle = (LevelID)0xFFFFFFF3;
            public const LevelID LineStyleDef = (LevelID)0xFFFFFFF4;
        }
    }
}
