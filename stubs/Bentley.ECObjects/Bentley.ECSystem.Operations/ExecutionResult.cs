// Stand-in for Bentley.ECSystem.Operations.ExecutionResult (EC framework: operations: the result of running an operation sequence on one item (its error, or none)).
using System.Collections.Generic;
using Bentley.EC.Persistence.Operations;

namespace Bentley.ECSystem.Operations
{
    public class ExecutionResult<T>
    {
        public ExecutionResult(IList<ECOperation> operationSequence, T item, ExecutionError error, string source)
        {
            OperationSequence = operationSequence;
            Item = item;
            Error = error;
            Source = source;
        }

        /// <summary>A result without error.</summary>
        public ExecutionResult(IList<ECOperation> operationSequence, T item, string source) : this(operationSequence, item, null, source)
        {
        }

        public IList<ECOperation> OperationSequence { get; }
        public T Item { get; }
        public ExecutionError Error { get; }
        public string Source { get; }
        public bool Succeeded => Error == null;
    }
}
