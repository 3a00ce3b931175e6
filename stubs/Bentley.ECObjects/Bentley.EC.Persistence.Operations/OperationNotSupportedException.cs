// Stand-in for Bentley.EC.Persistence.Operations.OperationNotSupportedException (EC framework: persistence operations: an operation the provider does not support, with the sequence and the index of the operation).
using System.Collections.Generic;
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class OperationNotSupportedException : System.Exception
    {
        public OperationNotSupportedException(string message) : base(message) { }

        public OperationNotSupportedException(string message, IList<ECOperation> operationSequence, int operationIndex) : base(message)
        {
            OperationSequence = operationSequence;
            OperationIndex = operationIndex;
        }

        public IList<ECOperation> OperationSequence { get; }
        public int OperationIndex { get; } = -1;
    }
}
