// Joins 018_Spec to the host: OpenPlant's property pane fills its drop-downs (specification, sizes, standards, values)
// through SpecReader (019's type converters, through 020's DatabaseUtilities). These key-ins call the same entries:
//   host spec list | host spec connect SPEC | host spec sizes SPEC | host spec standards SPEC SIZE
//   host spec values SPEC PROPERTY [QUERY] | host spec hvacsizes SPEC PROPERTY | host spec hvacvalues SPEC PROPERTY [QUERY]
//   host spec clear | host spec dsn DSN
// SpecReader reads config variables through 014's BMECInstanceManager.FindConfigVariableName (by reflection).
using System;
using System.Collections;
using System.Linq;
using Bentley.Plant.SpecReader;
using HostStandIn;

namespace Host.Joins
{
    public static class SpecJoin
    {
        static SpecReader reader;
        static SpecReader Reader => reader ?? (reader = new SpecReader());

        static string[] Words(string unparsed, int count) => unparsed.Split(new[] { ' ' }, count, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "", "", "" }).ToArray();

        static void Print(ArrayList values) => Session.Out.WriteLine(string.Join(", ", values.Cast<object>()));

        [HostKeyin("host spec list")]
        public static void List(string unparsed) => Print(Reader.GetSpecs(null));

        [HostKeyin("host spec connect")]
        public static void Connect(string unparsed)
        {
            var connection = Reader.GetConnection(unparsed.Trim());
            Session.Out.WriteLine(connection == null ? "no connection" : connection.ECPluginId + ": " +
                string.Join(", ", connection.ConnectionInfo.Fields.Select(f => f.Name + "=" + f.Value)));
        }

        [HostKeyin("host spec sizes")]
        public static void Sizes(string unparsed) => Print(Reader.GetSizes(unparsed.Trim()));

        [HostKeyin("host spec standards")]
        public static void Standards(string unparsed) { var w = Words(unparsed, 2); Print(Reader.GetStandards(w[0], w[1])); }

        [HostKeyin("host spec values")]
        public static void Values(string unparsed) { var w = Words(unparsed, 3); Print(Reader.GetValuesByStringQuery(w[0], w[1], w[2])); }

        [HostKeyin("host spec hvacsizes")]
        public static void HvacSizes(string unparsed) { var w = Words(unparsed, 2); Print(Reader.GetHVACSizes(w[0], w[1])); }

        [HostKeyin("host spec hvacvalues")]
        public static void HvacValues(string unparsed) { var w = Words(unparsed, 3); Print(Reader.GetHVACValuesByStringQuery(w[0], w[1], w[2])); }

        [HostKeyin("host spec clear")]
        public static void Clear(string unparsed) => Reader.ClearSpecCache();

        [HostKeyin("host spec dsn")]
        public static void Dsn(string unparsed) => Session.Out.WriteLine(Reader.ValidateDSN(unparsed.Trim()) ? "valid" : "not valid");
    }
}
