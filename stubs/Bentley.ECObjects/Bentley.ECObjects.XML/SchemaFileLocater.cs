// Stand-in for Bentley.ECObjects.XML.SchemaFileLocater (EC framework): finds "Name.MM.mm.ecschema.xml" (or
// "Name.ecschema.xml") in the ';'-separated directories that a subclass names, and reads it.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public abstract class SchemaFileLocater : IECSchemaLocater
    {
        /// <summary>
        /// The stub ignores buildSupplementedSchemas and applies no supplemental schemas to what it
        /// reads, whereas the EC framework's locater supplements located schemas when this is true.
        /// </summary>
        protected SchemaFileLocater(bool buildSupplementedSchemas) { }

        public virtual int GetPriority(object context) => 0;

        protected abstract string GetDirectoryList(object context);

        public virtual IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType, IECSchema parentSchema, object context)
        {
            var list = GetDirectoryList(context);
            if (string.IsNullOrEmpty(list)) return null;
            foreach (var dir in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(d => d.Trim()).Where(Directory.Exists))
            {
                var files = Directory.GetFiles(dir, schemaName + ".*ecschema.xml")
                    .Where(f => Regex.IsMatch(Path.GetFileName(f), "^" + Regex.Escape(schemaName) + @"(\.\d+\.\d+)?\.ecschema\.xml$", RegexOptions.IgnoreCase))
                    .OrderByDescending(f => f).ToArray();
                foreach (var file in files)
                {
                    IECSchema schema;
                    using (var reader = new ECSchemaXmlStreamReader(File.OpenRead(file)))
                        schema = reader.Deserialize();
                    if (schema == null || !schema.Name.Equals(schemaName, StringComparison.OrdinalIgnoreCase)) continue;
                    if (matchType == SchemaMatchType.Exact && (schema.VersionMajor != versionMajor || schema.VersionMinor != versionMinor)) continue;
                    if (matchType == SchemaMatchType.Minor && versionMajor != 0 && (schema.VersionMajor != versionMajor || schema.VersionMinor < versionMinor)) continue;
                    return schema;
                }
            }
            return null;
        }
    }
}
