// Stand-in for Bentley.EC.Persistence.Operations.ExecutionError (EC framework: persistence operations: the failure of one operation of a batch, by its index).
namespace Bentley.EC.Persistence.Operations
{
    public class ExecutionError
    {
        public ExecutionError(int operationIndex, System.Exception exception)
        {
            OperationIndex = operationIndex;
            Exception = exception;
        }

        public int OperationIndex { get; }
        public System.Exception Exception { get; }
    }
}
