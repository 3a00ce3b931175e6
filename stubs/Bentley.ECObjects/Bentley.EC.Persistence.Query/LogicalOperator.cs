// Stand-in for Bentley.EC.Persistence.Query.LogicalOperator (EC framework): how two criteria of a where clause combine.
namespace Bentley.EC.Persistence.Query
{
    public enum LogicalOperator
    {
        And = 0,
        Or = 1,
    }
}
