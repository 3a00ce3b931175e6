// Stand-in for Bentley.EC.Persistence.ChangeSet (EC framework): the instances added or modified, waiting to be
// committed through a PersistenceService.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence
{
    public class ChangeSet : IEnumerable<IECInstance>, IDisposable
    {
        readonly List<IECInstance> instances = new List<IECInstance>();

        public ChangeSet() { }

        /// <summary>A change set that is kept across several commits (a baseline).</summary>
        public ChangeSet(bool persistent) { }

        public int Count => instances.Count;
        public bool HasChanges => instances.Count > 0;

        public void Add(IECInstance instance)
        {
            if (!instances.Contains(instance)) instances.Add(instance);
        }

        readonly Dictionary<IECInstance, ChangeSetElementState> states = new Dictionary<IECInstance, ChangeSetElementState>();

        /// <summary>Adds the instance with the change to make (added, modified or deleted).</summary>
        public void Add(IECInstance instance, ChangeSetElementState state)
        {
            Add(instance);
            states[instance] = state;
        }

        public void Add(IECInstance instance, ChangeSetElementState state, bool includeRelated) => Add(instance, state);

        /// <summary>The change recorded for the instance (Modified when none was given).</summary>
        public ChangeSetElementState GetState(IECInstance instance) =>
            states.TryGetValue(instance, out var state) ? state : ChangeSetElementState.Modified;

        /// <summary>Records a change to an instance (adds it when not yet in the set).</summary>
        public void MarkModified(IECInstance instance) => Add(instance);

        /// <summary>Records the instance as a new one.</summary>
        public void MarkNew(IECInstance instance) => Add(instance, ChangeSetElementState.Added);

        /// <summary>Takes the instance out of the set.</summary>
        public bool Remove(IECInstance instance)
        {
            states.Remove(instance);
            return instances.Remove(instance);
        }

        public bool InChangeSet(IECInstance instance) => instances.Contains(instance);

        /// <summary>An enumerator over the instances of the set (the flags choose none out).</summary>
        public IEnumerator<IECInstance> GetEnumerator(ChangeSetEnumeratorFlags flags) => instances.ToList().GetEnumerator();

        readonly Dictionary<IECInstance, IECInstance> baselines = new Dictionary<IECInstance, IECInstance>();

        /// <summary>The state the instance had before it was changed; null when none was recorded.</summary>
        public IECInstance GetBaseline(IECInstance instance) => baselines.TryGetValue(instance, out var baseline) ? baseline : null;

        public void Clear() { instances.Clear(); states.Clear(); baselines.Clear(); }

        public void Dispose() => Clear();

        public IEnumerator<IECInstance> GetEnumerator() => instances.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
