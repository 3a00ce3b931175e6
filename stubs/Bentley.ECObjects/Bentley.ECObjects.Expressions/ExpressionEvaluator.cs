// Stand-in for the EC framework's expression evaluator: its symbol manager.
namespace Bentley.ECObjects.Expressions
{
    public class ExpressionEvaluator
    {
        public SymbolManager SymbolManager { get; } = new SymbolManager();
    }
}
