// Stand-in for Bentley.ECSystem.PolicyAssertion (EC framework): one capability a provider asserts in a service policy
// (openable, updateable, ...); a policy member left null is not asserted.
namespace Bentley.ECSystem
{
    public class PolicyAssertion
    {
        public PolicyAssertion() : this(true) { }

        public PolicyAssertion(bool value) { Value = value; }

        public bool Value { get; }
    }
}
