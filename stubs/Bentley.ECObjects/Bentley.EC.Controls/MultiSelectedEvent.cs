// Stand-in for Bentley.EC.Controls.MultiSelectedEvent (EC framework): raised when items are selected in an EC browser
// control; carries the connection and the selection control.
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.EC.AbstractUI;

namespace Bentley.EC.Controls
{
    public class MultiSelectedEvent : ECEvent
    {
        public const string APPLICATION = "ECMultiSelected";

        public enum Codes
        {
            ECMultipleSelect = 1,
        }

        public MultiSelectedEvent(ECSession session, object sender, object eventHub, RepositoryConnection repositoryConnection, IAUISelectionControl selectionControl)
        {
            Session = session;
            Sender = sender;
            RepositoryConnection = repositoryConnection;
            SelectionControl = selectionControl;
        }

        public ECSession Session { get; }
        public object Sender { get; }
        public RepositoryConnection RepositoryConnection { get; }
        public IAUISelectionControl SelectionControl { get; }
        public override string Application => APPLICATION;
        public override int EventCode => (int)Codes.ECMultipleSelect;
    }
}
