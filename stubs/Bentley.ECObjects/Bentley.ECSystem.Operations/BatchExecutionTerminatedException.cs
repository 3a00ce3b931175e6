// Stand-in for Bentley.ECSystem.Operations.BatchExecutionTerminatedException (EC framework): a batch of operations
// (e.g. a change-set commit) was stopped before it completed.
using System;

namespace Bentley.ECSystem.Operations
{
    public class BatchExecutionTerminatedException : Exception
    {
        public BatchExecutionTerminatedException() { }
        public BatchExecutionTerminatedException(string message) : base(message) { }
        public BatchExecutionTerminatedException(string message, Exception inner) : base(message, inner) { }
    }
}
