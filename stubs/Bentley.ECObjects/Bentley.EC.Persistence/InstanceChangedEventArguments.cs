// Stand-in for Bentley.EC.Persistence.InstanceChangedEventArguments (EC framework): the arguments of an instance changed
// event: the connection, the kind of change, the changed instances and relationships.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence
{
    public class InstanceChangedEventArguments
    {
        public InstanceChangedEventArguments(RepositoryConnection connection, ChangeClassification changeClassification)
        {
            Connection = connection;
            ChangeClassification = changeClassification;
        }

        /// <summary>The arguments built from the recorded instance and relationship changes (the relationship records
        /// are of the repository's own record type).</summary>
        public InstanceChangedEventArguments(RepositoryConnection connection, ChangeClassification changeClassification,
            IEnumerable<InstanceChangeRecord> instanceChanges, System.Collections.IEnumerable relationshipChanges)
            : this(connection, changeClassification)
        {
            InstanceChangeRecords.AddRange(instanceChanges);
            foreach (var change in relationshipChanges)
                if (change is InstanceChangeRecord record) RelationshipChangeRecords.Add(record);
        }

        public RepositoryConnection Connection { get; }
        public ChangeClassification ChangeClassification { get; }
        public List<InstanceChangeRecord> InstanceChangeRecords { get; } = new List<InstanceChangeRecord>();
        public List<InstanceChangeRecord> RelationshipChangeRecords { get; } = new List<InstanceChangeRecord>();
    }
}
