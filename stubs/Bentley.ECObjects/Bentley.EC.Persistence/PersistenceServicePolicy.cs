// Stand-in for Bentley.EC.Persistence.PersistenceServicePolicy (EC framework): what a persistence provider asserts
// about its repositories; an assertion left null is not made.
using Bentley.ECSystem;

namespace Bentley.EC.Persistence
{
    public class PersistenceServicePolicy
    {
        public PersistenceServicePolicy() { }

        /// <summary>A policy of that enforcement; NotHandled says the provider handles no operation on the object.</summary>
        public PersistenceServicePolicy(ECPolicyEnforcement enforcement)
        {
            Enforcement = enforcement;
        }

        public ECPolicyEnforcement Enforcement { get; } = ECPolicyEnforcement.eEnabled;

        public PolicyAssertion Updateable { get; set; }
        public PolicyAssertion Selectable { get; set; }
        public PolicyAssertion Insertable { get; set; }
        public PolicyAssertion Deleteable { get; set; }

        /// <summary>Takes the assertions the other policy makes (those it leaves unset stay as they are).</summary>
        public void AcquireOptInPolicyAssertions(PersistenceServicePolicy other)
        {
            Updateable = other.Updateable ?? Updateable;
            Selectable = other.Selectable ?? Selectable;
            Insertable = other.Insertable ?? Insertable;
            Deleteable = other.Deleteable ?? Deleteable;
        }
    }
}
