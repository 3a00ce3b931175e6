// Stand-in for Bentley.ECObjects.Schema.IECSchemaListProvider (EC framework): offers a list of schemas that may change.
using System;

namespace Bentley.ECObjects.Schema
{
    public interface IECSchemaListProvider
    {
        ECSchemaList SchemaList { get; }
        event EventHandler SchemaListChanged;
    }
}
