// Stand-in for Bentley.ECObjects.Schema.PrimarySchemaAccessor (EC framework): the primary schema a supplemented schema
// was built from, kept in the supplemented schema's extended data.
using Bentley.Collections;

namespace Bentley.ECObjects.Schema
{
    public class PrimarySchemaAccessor : NamedValueAccessor<PrimarySchemaAccessor, IECSchema>
    {
    }
}
