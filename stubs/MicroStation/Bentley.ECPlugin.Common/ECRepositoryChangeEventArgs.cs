// Stand-in for Bentley.ECPlugin.Common.ECRepositoryChangeEventArgs (EC plugin common library): the changes of a
// repository connection that an undo or redo reverses or reinstates.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.ECPlugin.Common
{
    public abstract class ECRepositoryChangeEventArgs : System.EventArgs
    {
        protected ECRepositoryChangeEventArgs(RepositoryConnection connection, List<ChangeInfo> changes)
        {
            Connection = connection;
            Changes = changes;
        }

        public RepositoryConnection Connection { get; }
        public List<ChangeInfo> Changes { get; }
    }
}
