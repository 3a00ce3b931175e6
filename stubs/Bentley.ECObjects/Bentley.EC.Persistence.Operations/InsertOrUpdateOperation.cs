// Stand-in for Bentley.EC.Persistence.Operations.InsertOrUpdateOperation (EC framework: persistence operations: the operation that inserts the instance, or updates it when it exists).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class InsertOrUpdateOperation : PersistenceOperation
    {
    }
}
