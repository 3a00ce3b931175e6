// Stand-in for Bentley.EC.Persistence.ChangeClassification (EC framework): the kind of change an instance-changed
// event reports.
namespace Bentley.EC.Persistence
{
    public enum ChangeClassification
    {
        Added,
        Modified,
        Deleted,
        NORMAL,
        UNDO_CHANGE,
        REDO_CHANGE,
        Persistence,
        DEPENDENCY_CHANGE,
        End,
        /// <summary>A change of a resource (a file the repository depends on).</summary>
        Resource,
    }
}
