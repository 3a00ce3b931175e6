// Stand-in for Bentley.ECObjects.Expressions.ECSymbolProviderManager (EC framework): what hands the expression tools
// their symbol providers; the evaluator's SymbolManager is one.
namespace Bentley.ECObjects.Expressions
{
    public abstract class ECSymbolProviderManager
    {
    }
}
