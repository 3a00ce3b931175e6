// Stand-in for Bentley.EC.Persistence.Operations.UpdateOperation (EC framework: persistence operations: the operation that updates the instance's stored values).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class UpdateOperation : PersistenceOperation
    {
    }
}
