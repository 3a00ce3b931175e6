// Stand-in for Bentley.EC.Persistence.InstanceChangedEventArgs (EC framework): what an instance-changed event reports:
// the connection, the kind of change, the changed instances and relationships.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence
{
    public class InstanceChangedEventArgs
    {
        public InstanceChangedEventArgs(RepositoryConnection connection, ChangeClassification changeClassification)
        {
            Connection = connection;
            ChangeClassification = changeClassification;
        }

        public RepositoryConnection Connection { get; }
        public ChangeClassification ChangeClassification { get; }
        public List<InstanceChangeRecord> InstanceChangeRecords { get; } = new List<InstanceChangeRecord>();
        public List<InstanceChangeRecord> RelationshipChangeRecords { get; } = new List<InstanceChangeRecord>();
    }
}
