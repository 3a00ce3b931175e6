// Stand-in for Bentley.EC.Persistence.Operations.PersistenceOperation (EC framework: persistence operations: the base of the standard operations, and one object of each).
using Bentley.ECSystem.Operations;

namespace Bentley.EC.Persistence.Operations
{
    public class PersistenceOperation : ECOperation
    {
        public static readonly InsertOperation Insert = new InsertOperation();
        public static readonly UpdateOperation Update = new UpdateOperation();
        public static readonly InsertOrUpdateOperation InsertOrUpdate = new InsertOrUpdateOperation();
        public static readonly ReplaceOperation Replace = new ReplaceOperation();
        public static readonly DeleteOperation Delete = new DeleteOperation();

        /// <summary>Whether the operation also inserts or updates the related instances it carries (true unless said otherwise).</summary>
        public bool InsertOrUpdateRelatedInstances { get; set; } = true;
    }
}
