// Stand-in for Bentley.ECSystem.Operations.BatchExecutionController<T> (EC framework): handed to a provider that runs
// a batch over items of T.
namespace Bentley.ECSystem.Operations
{
    public class BatchExecutionController<T>
    {
        public BatchExecutionController()
        {
        }

        /// <summary>raiseOnSuccessResult: whether results without error are raised too.</summary>
        public BatchExecutionController(bool raiseOnSuccessResult)
        {
            RaiseOnSuccessResult = raiseOnSuccessResult;
        }

        public bool RaiseOnSuccessResult { get; }
        public bool IsCanceled { get; private set; }

        /// <summary>Raised for each result a provider hands in while it runs the batch.</summary>
        public event System.Action<ExecutionResult<T>> ExecutionResultAvailable;

        public void RaiseExecutionResultAvailable(ExecutionResult<T> result) => ExecutionResultAvailable?.Invoke(result);

        public void Cancel() => IsCanceled = true;

        /// <summary>Ends the batch when someone canceled it.</summary>
        public void ThrowIfCanceled()
        {
            if (IsCanceled) throw new BatchExecutionTerminatedException("the batch was canceled");
        }
    }
}
