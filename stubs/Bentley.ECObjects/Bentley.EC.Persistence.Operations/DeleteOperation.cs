// Stand-in for Bentley.EC.Persistence.Operations.DeleteOperation (EC framework: persistence operations: the operation that deletes the instance).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class DeleteOperation : PersistenceOperation
    {
    }
}
