// Stand-in for Bentley.EC.Persistence.ChangeSetElementState (EC framework): the change a change set makes to an instance.
namespace Bentley.EC.Persistence
{
    public enum ChangeSetElementState
    {
        Added,
        Modified,
        Deleted,
    }
}
