// Stand-in for the MicroStation host's design history of a design file (DgnFileObject.DesignHistoryObject): its
// revisions, kept as the design file's variable DESIGN_HISTORY = "number|author|date|note;...".
using System;
using System.Globalization;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class DesignHistory
    {
        readonly DesignFile file;

        public DesignHistory(DesignFile file) { this.file = file; }

        string[] Revisions => file.ConfigVariables.TryGetValue("DESIGN_HISTORY", out var text)
            ? text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

        string Field(int revision, int field)
        {
            var fields = Revisions[revision].Split('|');
            return field < fields.Length ? fields[field].Trim() : string.Empty;
        }

        public int DesignHistoryRevisionCount => Revisions.Length;
        public string get_DesignHistoryRevisionNumber(int revision) => Field(revision, 0);
        public string get_DesignHistoryRevisionAuthor(int revision) => Field(revision, 1);
        public DateTime get_DesignHistoryRevisionDate(int revision) => DateTime.Parse(Field(revision, 2), CultureInfo.InvariantCulture);
        public string get_DesignHistoryRevisionNote(int revision) => Field(revision, 3);
    }
}
