// Stand-in for Bentley.ECPlugin.Common.ECRepositoryReinstateChangeEventArgs (EC plugin common library): changes a redo reinstated.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.ECPlugin.Common
{
    public class ECRepositoryReinstateChangeEventArgs : ECRepositoryChangeEventArgs
    {
        public ECRepositoryReinstateChangeEventArgs(RepositoryConnection connection, List<ChangeInfo> changes) : base(connection, changes) { }
    }
}
