// Stand-in for Bentley.EC.Persistence.InstanceDoesNotExistException (EC framework: an instance an operation names does not exist).
namespace Bentley.EC.Persistence
{
    public class InstanceDoesNotExistException : System.Exception
    {
        public InstanceDoesNotExistException(string message) : base(message) { }
    }
}
