// Stand-in for Bentley.EC.Persistence.InstanceChangeEventOptionsValues (EC framework): which change events one
// listener of a connection asks for.
namespace Bentley.EC.Persistence
{
    public class InstanceChangeEventOptionsValues
    {
        public bool ListenToInstanceChangeEvents { get; set; }
        public bool ListenToUndoRedoEvents { get; set; }
        public bool IncludeInstanceInEvents { get; set; }
        public bool ListenToResourceChangeEvents { get; set; }
        public bool ListenToDependencyEvents { get; set; }
    }
}
