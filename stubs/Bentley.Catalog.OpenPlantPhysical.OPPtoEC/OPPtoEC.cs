// Stand-in for the OpenPlant spec catalog back end (Bentley.Catalog.OpenPlantPhysical.OPPtoEC): reads specs from plain
// text spec files, one file per spec, named as the spec, in the spec folder (OPM_DIR_SPECS). Each line of a spec file
// is a component record, '#' starts a comment:
//   CLASS KEY=VALUE ...          a piping component of that EC class (NOMINAL_DIAMETER, STANDARD, any property)
//   hvac CLASS KEY=VALUE ...     an HVAC component
// A property may be named CLASS.PROPERTY; a query is "[KEY] = VALUE" conditions joined by AND (VALUE may list
// alternatives, a|b, as OpenPlant's fastener queries hand them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;

namespace Bentley.Catalog.OpenPlantPhysical
{
    public class OPPtoEC
    {
        class Record
        {
            public bool Hvac;
            public string Class;
            public Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public static OPPtoEC Instance { get; } = new OPPtoEC();

        // the spec paths come from Windows configurations: backslashes separate folders
        static string Local(string path) => path.Replace('\\', Path.DirectorySeparatorChar);

        static List<Record> Read(string specFile, bool hvac)
        {
            var records = new List<Record>();
            foreach (var raw in File.ReadAllLines(Local(specFile)))
            {
                var words = raw.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var isHvac = words.Count > 0 && words[0].Equals("hvac", StringComparison.OrdinalIgnoreCase);
                if (isHvac) words.RemoveAt(0);
                if (words.Count == 0 || isHvac != hvac) continue;
                var record = new Record { Hvac = isHvac, Class = words[0] };
                foreach (var word in words.Skip(1).Where(w => w.Contains('=')))
                    record.Values[word.Substring(0, word.IndexOf('='))] = word.Substring(word.IndexOf('=') + 1);
                records.Add(record);
            }
            return records;
        }

        static bool Matches(Record record, string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return true;
            foreach (var condition in query.Split(new[] { " AND ", " and " }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = condition.IndexOf('=');
                if (eq < 0) throw new FormatException("query condition needs [KEY] = VALUE: " + condition);
                var key = condition.Substring(0, eq).Trim().Trim('[', ']');
                var value = condition.Substring(eq + 1).Trim().Trim('\'');
                if (!record.Values.TryGetValue(key, out var actual) || !value.Split('|').Contains(actual)) return false;
            }
            return true;
        }

        static ArrayList Distinct(IEnumerable<Record> records, string property)
        {
            var dot = property.LastIndexOf('.');
            var className = dot < 0 ? null : property.Substring(0, dot);
            var name = property.Substring(dot + 1);
            var values = new ArrayList();
            foreach (var record in records.Where(r => className == null || r.Class.Equals(className, StringComparison.OrdinalIgnoreCase)))
                if (record.Values.TryGetValue(name, out var value) && !values.Contains(value)) values.Add(value);
            return values;
        }

        public ArrayList GetSpecs(string specDir, string units) =>
            new ArrayList(Directory.GetFiles(Local(specDir)).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList());

        public ArrayList GetSizes(string specFile) => Distinct(Read(specFile, false), "NOMINAL_DIAMETER");

        public ArrayList GetHVACSizes(string specFile, string propertyName) => Distinct(Read(specFile, true), propertyName);

        public ArrayList GetStandards(string specFile, string nominalDiameter) =>
            Distinct(Read(specFile, false).Where(r => Matches(r, "[NOMINAL_DIAMETER] = " + nominalDiameter)), "STANDARD");

        public ArrayList GetPropertyValues(string specFile, string propertyName, string query) =>
            Distinct(Read(specFile, false).Where(r => Matches(r, query)), propertyName);

        public ArrayList GetHvacPropertyValues(string specFile, string propertyName, string query) =>
            Distinct(Read(specFile, true).Where(r => Matches(r, query)), propertyName);

        public ArrayList GetValues(string specFile, string propertyName, ECQuery query) =>
            Distinct(Read(specFile, false).Where(r => query == null || query.SearchClasses.Any(c => c.Name.Equals(r.Class, StringComparison.OrdinalIgnoreCase))), propertyName);

        /// <summary>Sets the instance's properties from the spec record of its class and nominal diameter; null when
        /// the spec has none.</summary>
        public IECInstance UpdateInstanceFromSpec(string specFile, IECInstance instance)
        {
            var size = instance.GetPropertyValue("NOMINAL_DIAMETER");
            var record = Read(specFile, false).FirstOrDefault(r => r.Class.Equals(instance.ClassDefinition.Name, StringComparison.OrdinalIgnoreCase)
                && (size == null || size.IsNull || (r.Values.TryGetValue("NOMINAL_DIAMETER", out var d) && d == size.StringValue)));
            if (record == null) return null;
            foreach (var value in record.Values)
            {
                var target = instance.GetPropertyValue(value.Key);
                if (target != null) target.StringValue = value.Value;
            }
            return instance;
        }
    }
}
