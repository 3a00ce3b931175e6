// Stand-in for Bentley.EC.Controls.KeyMultiSelectedEvent (EC framework): a multi-selection made in a tree (by mouse or
// keys), raised as a MultiSelectedEvent.
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.EC.AbstractUI;

namespace Bentley.EC.Controls
{
    public class KeyMultiSelectedEvent : MultiSelectedEvent
    {
        public KeyMultiSelectedEvent(ECSession session, object sender, object eventHub, RepositoryConnection repositoryConnection, IAUISelectionControl selectionControl)
            : base(session, sender, eventHub, repositoryConnection, selectionControl)
        {
        }
    }
}
