// Stand-in for Bentley.EC.Persistence.RelationshipEndpointNotExistException (EC framework: the source or target of a relationship does not exist).
namespace Bentley.EC.Persistence
{
    public class RelationshipEndpointNotExistException : System.Exception
    {
        public RelationshipEndpointNotExistException(string message) : base(message) { }
    }
}
