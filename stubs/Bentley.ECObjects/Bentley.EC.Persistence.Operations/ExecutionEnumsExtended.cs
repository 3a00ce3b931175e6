// Stand-in for Bentley.EC.Persistence.Operations.ExecutionEnumsExtended (EC framework): the standard execution errors
// a repository reports for an operation of a sequence.
using System.Collections.Generic;
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public static class ExecutionEnumsExtended
    {
        /// <summary>The error of an operation the repository does not support (named by its index in the sequence).</summary>
        public static ExecutionError NotSupported(IList<ECOperation> operationSequence, int indexIntoSequence) =>
            new ExecutionError(indexIntoSequence, new OperationNotSupportedException(
                "The operation " + (operationSequence == null || indexIntoSequence < 0 || indexIntoSequence >= operationSequence.Count ? "?" : operationSequence[indexIntoSequence].GetType().Name) + " is not supported."));
    }
}
