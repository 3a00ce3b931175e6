// Stand-in for Bentley.EC.Persistence.Operations.InsertOperation (EC framework: persistence operations: the operation that inserts the instance).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class InsertOperation : PersistenceOperation
    {
    }
}
