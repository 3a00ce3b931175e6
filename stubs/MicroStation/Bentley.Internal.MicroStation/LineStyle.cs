// Stand-in for Bentley.Internal.MicroStation.LineStyle (MicroStation host API): a line style of the design file.
// Styles 0..7 are the standard codes; any other is custom, named by the config variable LINESTYLE_<number>
// (or "Style <number>").
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class LineStyle
    {
        public LineStyleID ID { get; }
        public bool IsCustom => ID < LineStyleID.Code0 || ID > LineStyleID.Code7;
        public string Name { get; set; }

        /// <summary>The style a line-style table entry stands for (record property styleid=N), or null.</summary>
        public static explicit operator LineStyle(Elements.Element entry) =>
            entry is Elements.TableEntry && entry.Record.Properties.TryGetValue("styleid", out var id)
                ? new LineStyle(entry.GetModelReference(), (LineStyleID)int.Parse(id, CultureInfo.InvariantCulture)) : null;

        public LineStyle(ModelReference modelRef, LineStyleID id)
        {
            ID = id;
            var file = modelRef?.Model?.File ?? HostStandIn.Session.ActiveFile;
            Name = !IsCustom ? ((int)id).ToString()
                : file.ConfigVariables.TryGetValue("LINESTYLE_" + (int)id, out var name) ? name : "Style " + (int)id;
        }

        /// <summary>The custom line styles the model's file defines, in number order.</summary>
        public static IEnumerable<LineStyleID> GetCustomStyles(ModelReference modelRef)
        {
            var file = modelRef?.Model?.File ?? HostStandIn.Session.ActiveFile;
            return file.ConfigVariables.Keys.Where(k => k.StartsWith("LINESTYLE_", System.StringComparison.OrdinalIgnoreCase))
                .Select(k => int.TryParse(k.Substring(10), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : -1)
                .Where(n => n > 7).OrderBy(n => n).Select(n => (LineStyleID)n).ToList();
        }
    }
}
