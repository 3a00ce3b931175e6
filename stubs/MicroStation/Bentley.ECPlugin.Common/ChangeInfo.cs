// Stand-in for Bentley.ECPlugin.Common.ChangeInfo (EC plugin common library: change records of an EC repository): a
// change made to the repository within a transaction.
using Bentley.EC.Persistence;
using Bentley.Ustn.Element;

namespace Bentley.ECPlugin.Common
{
    public abstract class ChangeInfo
    {
        protected ChangeInfo(TransactionType transactionType, ChangeSetElementState changeAction)
        {
            TransactionType = transactionType;
            ChangeAction = changeAction;
        }

        public TransactionType TransactionType { get; }
        public ChangeSetElementState ChangeAction { get; }
    }
}
