// Stand-in for Bentley.Internal.MicroStation.Elements.HatchRegion (MicroStation host API): an associative hatch region, a cell-typed element here (record properties hatchname,
// space, angle, scale, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    /// <summary>
    /// Reads and writes hatch settings as properties of the element record, with defaults where a
    /// property is absent (Hatch definition type, pattern scale 1, origin at the first point); the
    /// pattern and cell name lists come from semicolon-separated config variables, and IsFilled
    /// stores the record's colour under fill.
    /// </summary>
    public class HatchRegion : Cell
    {
        internal HatchRegion(ElementRecord record) : base(record) { }

        public enum PatternSource { None = 0, Hatch = 1, CrossHatch = 2, Cell = 3, DwgHatch = 4, FromPattern = 4 }

        /// <summary>Adds the pattern names (config HATCHNAMES = A;B) to the list.</summary>
        public static void GetPatternNameList(System.Collections.ArrayList list) => list.AddRange((HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("HATCHNAMES", out var names) ? names : "ANSI31;ANSI32;SOLID")
            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        /// <summary>Adds the cells a pattern can use (config HATCHCELLS = A;B) to the list.</summary>
        public static void GetPatternCellList(System.Collections.ArrayList list) => list.AddRange((HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("HATCHCELLS", out var names) ? names : string.Empty)
            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

        public PatternSource DefinitionType { get { return (PatternSource)Record.GetInt("definitiontype", (int)PatternSource.Hatch); } set { Record.SetInt("definitiontype", (int)value); } }
        public string HatchName { get { return Record.Get("hatchname", string.Empty); } set { Record.Set("hatchname", value); } }
        public string PatternCellName { get { return Record.Get("patterncell", string.Empty); } set { Record.Set("patterncell", value); } }
        public double Angle { get { return Record.GetDouble("angle"); } set { Record.SetDouble("angle", value); } }
        public double Scale { get { return Record.GetDouble("patternscale", 1.0); } set { Record.SetDouble("patternscale", value); } }
        public double Space { get { return Record.GetDouble("space"); } set { Record.SetDouble("space", value); } }
        public bool IsCross { get { return DefinitionType == PatternSource.CrossHatch; } set { DefinitionType = value ? PatternSource.CrossHatch : PatternSource.Hatch; } }
        public bool IsFilled { get { return Record.Properties.ContainsKey("fill"); } set { if (value) Record.SetInt("fill", Record.Color); else Record.Properties.Remove("fill"); } }
        public bool IsAssociative => Record.GetBool("associative");
        /// <summary>0 parity, 1 outer, 2 ignore islands.</summary>
        public int IslandDetectionStyle { get { return Record.GetInt("islandstyle"); } set { Record.SetInt("islandstyle", value); } }
        public DPoint3d PatternOrigin { get { return Record.GetPoint("patternorigin", Record.PointAt(0)); } set { Record.SetPoint("patternorigin", value); } }
        public DPoint3d PatternOriginOnEcs => Record.GetPoint("patternorigin", Record.PointAt(0));
        public new bool EnclosesArea => true;

    }
}
