// Stand-in for Bentley.ECSystem.Operations.BatchExecutionController<T> (EC framework): lets a caller stop a batch
// that a provider runs over items of T.
namespace Bentley.ECSystem.Operations
{
    public class BatchExecutionController<T>
    {
        public bool Terminated { get; set; }
    }
}
