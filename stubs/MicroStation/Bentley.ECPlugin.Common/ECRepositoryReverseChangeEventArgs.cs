// Stand-in for Bentley.ECPlugin.Common.ECRepositoryReverseChangeEventArgs (EC plugin common library): changes an undo reversed.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.ECPlugin.Common
{
    public class ECRepositoryReverseChangeEventArgs : ECRepositoryChangeEventArgs
    {
        public ECRepositoryReverseChangeEventArgs(RepositoryConnection connection, List<ChangeInfo> changes) : base(connection, changes) { }
    }
}
