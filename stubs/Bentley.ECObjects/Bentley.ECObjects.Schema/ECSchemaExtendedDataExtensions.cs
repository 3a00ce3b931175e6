// Stand-in for the EC framework's IECSchema.ExtendedData: data a program attaches to a schema (not persisted).
using System.Collections.Generic;

namespace Bentley.ECObjects.Schema
{
    public static class ECSchemaExtendedDataExtensions
    {
        extension(IECSchema schema)
        {
            public Bentley.Collections.IExtendedParameters ExtendedData => (Bentley.Collections.IExtendedParameters)Bentley.Collections.AttachedExtendedData.Of(schema);
        }
    }
}
