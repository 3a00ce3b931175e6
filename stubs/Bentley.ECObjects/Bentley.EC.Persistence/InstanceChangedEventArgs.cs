// Stand-in for Bentley.EC.Persistence.InstanceChangedEventArgs (EC framework): what an instance-changed event reports:
// the connection, the kind of change, the changed instances and relationships (see InstanceChangedEventArguments).
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence
{
    public class InstanceChangedEventArgs : InstanceChangedEventArguments
    {
        public InstanceChangedEventArgs(RepositoryConnection connection, ChangeClassification changeClassification)
            : base(connection, changeClassification)
        {
        }
    }
}
