// Stand-in for Bentley.SupplementedSchemaInfo (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: a primary schema and its supplemental schemas).
namespace Bentley
{
    public class SupplementedSchemaInfo
    {
    }
}
