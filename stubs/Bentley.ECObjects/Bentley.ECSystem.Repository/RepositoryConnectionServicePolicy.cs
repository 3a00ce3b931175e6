// Stand-in for Bentley.ECSystem.Repository.RepositoryConnectionServicePolicy (EC framework): what a connection
// provider asserts about its repositories; an assertion left null is not made.
namespace Bentley.ECSystem.Repository
{
    public class RepositoryConnectionServicePolicy
    {
        public PolicyAssertion Openable { get; set; }
        public PolicyAssertion Hidden { get; set; }
        public PolicyAssertion Creatable { get; set; }
    }
}
