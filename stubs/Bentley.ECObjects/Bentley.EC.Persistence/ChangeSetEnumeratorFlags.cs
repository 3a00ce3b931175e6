// Stand-in for Bentley.EC.Persistence.ChangeSetEnumeratorFlags (EC framework): how a change set is enumerated.
namespace Bentley.EC.Persistence
{
    [System.Flags]
    public enum ChangeSetEnumeratorFlags
    {
        None = 0,
    }
}
