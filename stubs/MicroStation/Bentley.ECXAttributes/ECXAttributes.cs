// Stand-in for Bentley.ECXAttributes.ECXAttributes (native EC-on-DGN library, managed face): the schemas imported
// into design files (kept in memory by file) and the schema cache looked up by namespace (the schema's full name).
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECXAttributes
{
    public static class ECXAttributes
    {
        static readonly Dictionary<IntPtr, List<IECSchema>> imported = new Dictionary<IntPtr, List<IECSchema>>();

        public static bool Initialized { get; private set; }

        public static void Initialize() => Initialized = true;

        /// <summary>Imports the schema into the file (replacing one of the same name when asked).</summary>
        public static int ImportSchema(IntPtr dgnFile, IECSchema schema, bool replace)
        {
            if (!imported.TryGetValue(dgnFile, out var schemas)) imported[dgnFile] = schemas = new List<IECSchema>();
            if (replace) schemas.RemoveAll(s => s.Name == schema.Name);
            else if (schemas.Any(s => s.Name == schema.Name)) return 1;
            schemas.Add(schema);
            return 0;
        }

        public static IList<IECSchema> GetImportedSchemas(IntPtr dgnFile) =>
            imported.TryGetValue(dgnFile, out var schemas) ? schemas.ToList() : new List<IECSchema>();

        /// <summary>Whether a schema with the namespace (full name, or name) is imported into any file.</summary>
        public static bool DoesSchemaExistsInCache(string schemaNamespace, out IECSchema schema)
        {
            schema = imported.Values.SelectMany(s => s).FirstOrDefault(s => s.FullName == schemaNamespace || s.Name == schemaNamespace);
            return schema != null;
        }
    }
}
