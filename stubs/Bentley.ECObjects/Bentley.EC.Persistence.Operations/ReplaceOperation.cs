// Stand-in for Bentley.EC.Persistence.Operations.ReplaceOperation (EC framework: persistence operations: the operation that replaces the stored instance).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class ReplaceOperation : PersistenceOperation
    {
    }
}
