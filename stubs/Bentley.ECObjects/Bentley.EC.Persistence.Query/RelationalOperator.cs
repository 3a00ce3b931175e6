// Stand-in for Bentley.EC.Persistence.Query.RelationalOperator (EC framework): the comparison of a property expression.
namespace Bentley.EC.Persistence.Query
{
    public enum RelationalOperator
    {
        EQ,
        NE,
    }
}
