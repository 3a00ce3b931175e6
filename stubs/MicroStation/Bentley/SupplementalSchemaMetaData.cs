// Stand-in for Bentley.SupplementalSchemaMetaData (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: the supplemental-schema custom attribute of a schema).
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley
{
    public class SupplementalSchemaMetaData
    {
        public const string CustomAttributeName = "SupplementalSchemaMetaData";

        public string PrimarySchemaName { get; set; }
        public int PrimarySchemaMajorVersion { get; set; }
        public int PrimarySchemaMinorVersion { get; set; }

        /// <summary>Reads the schema's SupplementalSchemaMetaData custom attribute; false when it has none.</summary>
        public static bool TryGetFromSchema(IECSchema schema, out SupplementalSchemaMetaData metaData)
        {
            metaData = null;
            IECInstance attribute = schema == null ? null : schema.GetCustomAttributes(CustomAttributeName);
            if (attribute == null) return false;
            metaData = new SupplementalSchemaMetaData
            {
                PrimarySchemaName = attribute.GetPropertyValue("PrimarySchemaName")?.StringValue,
                PrimarySchemaMajorVersion = attribute.GetPropertyValue("PrimarySchemaMajorVersion")?.IntValue ?? 0,
                PrimarySchemaMinorVersion = attribute.GetPropertyValue("PrimarySchemaMinorVersion")?.IntValue ?? 0,
            };
            return true;
        }
    }
}
