// Stand-in for Bentley.ECObjects.Expressions.NamedExpressionManager (EC framework): holds the expression evaluator,
// once the host has loaded it.
namespace Bentley.ECObjects.Expressions
{
    public static class NamedExpressionManager
    {
        public static ExpressionEvaluator ExpressionEvaluator { get; set; }
    }
}
