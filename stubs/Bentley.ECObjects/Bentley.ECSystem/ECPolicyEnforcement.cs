// Stand-in for Bentley.ECSystem.ECPolicyEnforcement (EC framework): whether a service policy is enforced.
namespace Bentley.ECSystem
{
    public enum ECPolicyEnforcement
    {
        eDisabled,
        eEnabled,
        NotHandled,
    }
}
