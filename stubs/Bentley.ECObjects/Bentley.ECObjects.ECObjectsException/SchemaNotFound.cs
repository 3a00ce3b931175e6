// Stand-in for Bentley.ECObjects.ECObjectsException.SchemaNotFound (EC framework: an EC schema not found).
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class SchemaNotFound : Exception
    {
        public SchemaNotFound(string message) : base(message) { }
    }
}
