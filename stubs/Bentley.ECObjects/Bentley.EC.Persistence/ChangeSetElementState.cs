// Stand-in for Bentley.EC.Persistence.ChangeSetElementState (EC framework): the change a change set makes to an instance.
namespace Bentley.EC.Persistence
{
    public enum ChangeSetElementState
    {
        Added,
        Modified,
        Deleted,
        Unchanged,
        INVALID,
        /// <summary>Taken out of the persisted set without being deleted (e.g. a joint left behind by a copy).</summary>
        Dropped,
        New = Added,
        Created = Added,
        Changed = Modified,
        ADDED = Added,
        MODIFIED = Modified,
        DELETED = Deleted,
    }
}
