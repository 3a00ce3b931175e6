// Stand-in for Bentley.EC.Persistence.DuplicateInstanceException (EC framework): an instance inserted that the
// repository already holds.
namespace Bentley.EC.Persistence
{
    public class DuplicateInstanceException : System.Exception
    {
        public DuplicateInstanceException(string message) : base(message) { }
    }
}
