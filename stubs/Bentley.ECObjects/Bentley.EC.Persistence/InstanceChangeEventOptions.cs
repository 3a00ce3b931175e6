// Stand-in for Bentley.EC.Persistence.InstanceChangeEventOptions (EC framework): the change-event options of a
// connection, one set of values per listener id.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence
{
    /// <summary>
    /// Keeps one options object per connection, created on first request, holding per-id values
    /// created on demand; each flag is true when any listener id sets it.
    /// </summary>
    public class InstanceChangeEventOptions
    {
        static readonly ConditionalWeakTable<RepositoryConnection, InstanceChangeEventOptions> options =
            new ConditionalWeakTable<RepositoryConnection, InstanceChangeEventOptions>();

        readonly Dictionary<string, InstanceChangeEventOptionsValues> byId = new Dictionary<string, InstanceChangeEventOptionsValues>();

        public static InstanceChangeEventOptions GetInstanceChangeEventOptions(RepositoryConnection connection) =>
            options.GetValue(connection, c => new InstanceChangeEventOptions());

        /// <summary>Whether any listener (by id) asks for that kind of event.</summary>
        public bool ListenToInstanceChangeEvents => byId.Values.Any(v => v.ListenToInstanceChangeEvents);
        public bool ListenToUndoRedoEvents => byId.Values.Any(v => v.ListenToUndoRedoEvents);
        public bool IncludeInstanceInEvents => byId.Values.Any(v => v.IncludeInstanceInEvents);
        public bool ListenToResourceChangeEvents => byId.Values.Any(v => v.ListenToResourceChangeEvents);
        public bool ListenToDependencyEvents => byId.Values.Any(v => v.ListenToDependencyEvents);

        public InstanceChangeEventOptionsValues GetInstanceChangeEventOptionsById(string id)
        {
            if (!byId.TryGetValue(id, out var values)) byId[id] = values = new InstanceChangeEventOptionsValues();
            return values;
        }
    }
}
