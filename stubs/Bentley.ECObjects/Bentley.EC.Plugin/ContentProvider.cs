// Stand-in for Bentley.EC.Plugin.ContentProvider (EC presentation framework): an [ECExtension] that fills the content
// containers of a view's content group for the selected navigation node.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Plugin
{
    public abstract class ContentProvider
    {
        /// <summary>Adds the content for the node to resultContainers; returns how many containers it added.</summary>
        public abstract int GetContents(RepositoryConnection connection, IList<ContentProviderPageableContainer> resultContainers, ContentGroup contentGroup, NavNode navNode, int pageSize, IExtendedParameters extendedParameters);

        public abstract ECPluginIdentifier GetECPluginIdentifier(ECSession session);
    }
}
