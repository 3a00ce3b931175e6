// Stand-in for Bentley.EC.Plugin.ViewProvider (EC presentation framework): an [ECExtension] that lays out the view
// (its content groups) shown for a navigation node.
using Bentley.Collections;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Plugin
{
    public abstract class ViewProvider
    {
        public abstract void GetView(RepositoryConnection connection, ECView ecView, NavNode navNode, string[] requiredFields, IExtendedParameters extendedParameters);

        public abstract ECPluginIdentifier GetECPluginIdentifier(ECSession session);

        /// <summary>Adds what the provider asserts to the view service's policy.</summary>
        public virtual void GetProviderPolicy(ViewServicePolicy policy, System.Collections.Generic.ICollection<string> policyAssertions, IExtendedParameters extendedParameters) { }
    }
}
