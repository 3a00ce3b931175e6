// Stand-in for Bentley.Internal.MicroStation.Settings (MicroStation host API): the active settings. The level table
// of the stand-in is "Default" followed by the levels the active file's elements name, in order; a level's id is
// its place in that table, from 1.
using System.Collections.Generic;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class Settings
    {
        static string level = "Default";

        /// <summary>The active level's name.</summary>
        public static string Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// A level enters this table only once some element of the active file names it.
        /// MicroStation's level table also holds defined levels that no element uses. Here such a
        /// level is missing and gives id 0.
        /// </summary>
        internal static List<string> LevelNames()
        {
            var names = new List<string> { "Default" };
            foreach (var model in HostStandIn.Session.ActiveFile.Models)
                foreach (var element in model.Elements)
                    if (!names.Contains(element.Level)) names.Add(element.Level);
            return names;
        }

        /// <summary>The id of the named level, or 0 if the file has no such level.</summary>
        public static uint GetLevelIdFromName(string name)
        {
            // The default level gets id 1 here, while in MicroStation its id is 64.
            return (uint)(LevelNames().IndexOf(name) + 1);
        }

        // Active settings the element-template and customize code reads and writes (008); plain values of the session.
        public static int ActiveColor { get; set; }
        public static string LevelName { get { return level; } set { level = value; } }
        public static int LineWeight { get; set; }
        public static string LineStyleName { get; set; } = "0";
        public static LineStyleParams LineStyleParams { get; set; }
        public static int ElementClass { get; set; }
        public static int Priority { get; set; }
        public static double Transparency { get; set; }
        public static bool AreaModeHole { get; set; }
        public static int FillMode { get; set; }
        public static string MaterialName { get; set; } = "";
        public static string Palette { get; set; } = "";
        public static string TextStyleName { get; set; } = "";
        public static string Font { get; set; } = "";
        public static double TextHeight { get; set; } = 1;
        public static double TextWidth { get; set; } = 1;
        public static double TextSlant { get; set; }
        public static int TextJustification { get; set; }
        public static int NodeJustification { get; set; }
        public static double LineSpacing { get; set; }
        public static double CharacterSpacing { get; set; }
        public static bool UseFractions { get; set; }
        public static bool UseVerticalText { get; set; }
        public static bool UnderlineText { get; set; }
        public static int LineLength { get; set; }
        public static string CellName { get; set; } = "";
        public static string CellLibraryName { get; set; } = "";
        public static string LineTerminator { get; set; } = "";
        public static double TerminatorScale { get; set; } = 1;
        public static Bentley.Geometry.DPoint3d Scale { get; set; } = new Bentley.Geometry.DPoint3d(1, 1, 1);
        public static string PatternCellName { get; set; } = "";
        public static double PatternScale { get; set; } = 1;
        public static double AreaPatternAngle { get; set; }
        public static double AreaPatternDeltaX { get; set; }
        public static double AreaPatternDeltaY { get; set; }
        public static double PatternAngle1 { get; set; }
        public static double PatternAngle2 { get; set; }
        public static double PatternDeltaX { get; set; }
        public static double PatternDeltaY { get; set; }
        public static double PatternTolerance { get; set; }
        public static string PointCharacter { get; set; } = "";
        public static string PointCellName { get; set; } = "";
        public static string DimensionStyleName { get; set; } = "";
        public static string MlineStyleName { get; set; } = "";
        public static string TitleTextStylePath { get; set; } = "";
        public static string DrawingTitleStylePath { get; set; } = "";
        public static string DetailCalloutStylePath { get; set; } = "";
        public static string ElevationCalloutStylePath { get; set; } = "";
        public static string SectionCalloutStylePath { get; set; } = "";
        public static bool UseAnnotationScale { get; set; }
        public static double Angle { get; set; }
        public static double AxisAngle { get; set; }
        public static double AxisOrigin { get; set; }
        public static SnapModeType SnapMode { get; set; }
        public static SnapModeType SnapOverride { get; set; }
        public static double GridUnits { get; set; } = 1;
        public static int GridReference { get; set; } = 10;
        public static double GridRatio { get; set; } = 1;
        public static double GridAngle { get; set; }
        public static GridModeType GridMode { get; set; }
        public static GridOrientationType GridOrientation { get; set; }
        public static IsoPlaneModeType IsoPlaneMode { get; set; }
        public static SurfaceCapModeType CapMode { get; set; }
        public static int KeyPointDivisor { get; set; } = 2;
        public static double UnitRoundOff { get; set; } = 1;
        public static double UnitRoundRatio { get; set; } = 1;
        public static int TagIncrement { get; set; } = 1;
        public static int Tab { get; set; } = 4;
        public static double StreamDelta { get; set; }
        public static double StreamTolerance { get; set; }
        public static double StreamAngle { get; set; }
        public static double StreamArea { get; set; }
        public static bool DimensionsIGDSCompatible { get; set; }
        public static bool MultilinesIGDSCompatible { get; set; }
    }
}
