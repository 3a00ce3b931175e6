// Stand-in for Bentley.EC.Persistence.Operations.SchemaNotSupportedException (EC framework: persistence operations: an instance of a schema the connection does not support).
namespace Bentley.EC.Persistence.Operations
{
    public class SchemaNotSupportedException : System.Exception
    {
        public SchemaNotSupportedException(string message) : base(message) { }
    }
}
