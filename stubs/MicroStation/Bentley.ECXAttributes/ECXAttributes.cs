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

        /// <summary>The extended parameter key under which a connection reports the external schemas it misses.</summary>
        public const string MISSING_EXTERNAL_SCHEMAS = "MISSING_EXTERNAL_SCHEMAS";

        /// <summary>The extended data key under which a schema read from files keeps the paths it was read from.</summary>
        public const string SchemaLocationKey = "SchemaLocation";

        public static bool Initialized { get; private set; }

        public static void Initialize() => Initialized = true;

        /// <summary>Whether the file's schemas were discovered since the flag was last cleared.</summary>
        public static bool SchemaDiscoveryCalled { get; set; }

        /// <summary>Clears the flag, so the next refresh discovers the files' schemas again.</summary>
        public static void ClearSchemaDiscoveryCallFlag() => SchemaDiscoveryCalled = false;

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

        /// <summary>The schema of that name and version stored in the file of the cache; null when none is.</summary>
        public static IECSchema FindStoredSchema(IntPtr dgnCache, string schemaName, int versionMajor, int versionMinor)
        {
            unsafe
            {
                return Bentley.ECXAttributesManager.GetStoredSchemas((Bentley.DgnCache*)dgnCache)
                    .FirstOrDefault(s => s.Name == schemaName && s.VersionMajor == versionMajor && s.VersionMinor == versionMinor);
            }
        }

        /// <summary>Whether a schema with the namespace (full name, or name) is imported into any file.</summary>
        public static bool DoesSchemaExistsInCache(string schemaNamespace, out IECSchema schema)
        {
            schema = imported.Values.SelectMany(s => s).FirstOrDefault(s => s.FullName == schemaNamespace || s.Name == schemaNamespace);
            return schema != null;
        }

        public delegate bool ProcessInstance(Bentley.ECObjects.Instance.IECInstance instance, object userObject);
        public delegate bool RejectInstance(string xml, Bentley.ECObjects.Instance.IECInstance instance, object userObject);

        /// <summary>Calls process for each EC instance on the model's header element until it returns true. The host
        /// stand-in's models have no header element (nothing stores instances there), so it visits none.</summary>
        public static void TraverseModelHeaderElement(ProcessInstance process, RejectInstance reject, Bentley.Internal.MicroStation.ModelReference model, object userObject)
        {
        }
    }
}
