// Stand-in for Bentley.ECObjects.Schema.SupplementalSchemaInfo (EC framework): which supplemental schemas a
// supplemented schema was built from.
namespace Bentley.ECObjects.Schema
{
    public class SupplementalSchemaInfo
    {
        public SupplementalSchemaInfo(string[] supplementalSchemaNames)
        {
            SupplementalSchemaNames = supplementalSchemaNames;
        }

        public string[] SupplementalSchemaNames { get; }
    }
}
