// Stand-in for Bentley.SupplementalSchemaMetaData (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: the supplemental-schema custom attribute of a schema).
namespace Bentley
{
    public class SupplementalSchemaMetaData
    {
    }
}
