// Stand-in for Bentley.EC.Persistence.PersistenceServicePolicy (EC framework): what a persistence provider asserts
// about its repositories; an assertion left null is not made.
using Bentley.ECSystem;

namespace Bentley.EC.Persistence
{
    public class PersistenceServicePolicy
    {
        public PolicyAssertion Updateable { get; set; }
    }
}
