// Stand-in for Bentley.ECObjects.Schema.ECSchemaList (EC framework): a list of schemas.
using System.Collections.Generic;

namespace Bentley.ECObjects.Schema
{
    public class ECSchemaList : List<IECSchema>
    {
    }
}
