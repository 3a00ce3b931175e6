/*
 * Exception thrown when a class name is looked up in an EC schema and the schema has no class of
 * that name.
 */
using System;
using System.Runtime.Serialization;

namespace Bentley.ApplicationFramework
{
    [Serializable]
    public class ClassDoesNotExistInSchemaException: Exception
    {
        public ClassDoesNotExistInSchemaException() { }
        public ClassDoesNotExistInSchemaException(string message) : base(message) { }
        public ClassDoesNotExistInSchemaException(string message, Exception ex) : base(message, ex) { }
        protected ClassDoesNotExistInSchemaException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
