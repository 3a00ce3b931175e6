// Stand-in for Bentley.ECObjects.ECObjectsException.ClassNotFound (EC framework: an EC class not found in its schema).
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class ClassNotFound : Exception
    {
        public ClassNotFound(string message) : base(message) { }

        public ClassNotFound(string className, string schemaFullName) : base("class " + className + " not found in schema " + schemaFullName) { }
    }
}
