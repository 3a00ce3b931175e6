// Stand-in for Bentley.ECObjects.Schema.StandardSchemas (EC framework): the schemas the framework itself supplies,
// which files never store; the host names them.
using System;
using System.Collections.Generic;

namespace Bentley.ECObjects.Schema
{
    public static class StandardSchemas
    {
        public static readonly HashSet<string> Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool IsStandardSchema(string schemaName) => schemaName != null && Names.Contains(schemaName);
    }
}
