// Stand-in for Bentley.EC.Presentation.View.ViewServicePolicy (EC framework): what view providers assert; a provider's
// policy is taken into the service's when it is enforced (AcquireOptInPolicyAssertions).
using Bentley.ECSystem;

namespace Bentley.EC.Presentation.View
{
    public class ViewServicePolicy
    {
        public ViewServicePolicy(ECPolicyEnforcement enforcement) { Enforcement = enforcement; }

        public ECPolicyEnforcement Enforcement { get; }
        public PolicyAssertion SupportsSpecialGridView { get; set; }

        public void AcquireOptInPolicyAssertions(ViewServicePolicy other)
        {
            if (other.Enforcement == ECPolicyEnforcement.eEnabled && other.SupportsSpecialGridView != null)
                SupportsSpecialGridView = other.SupportsSpecialGridView;
        }
    }
}
