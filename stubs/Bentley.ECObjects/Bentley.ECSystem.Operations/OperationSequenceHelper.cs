// Stand-in for Bentley.ECSystem.Operations.OperationSequenceHelper (EC framework): builds an operation sequence.
using System.Collections.Generic;

namespace Bentley.ECSystem.Operations
{
    public static class OperationSequenceHelper
    {
        public static IList<ECOperation> CreateSequence(params ECOperation[] operations) => new List<ECOperation>(operations);
    }
}
