// Stand-in for Bentley.ECObjects.Expressions.ECEvaluationResult (EC framework): the value an expression evaluated to.
namespace Bentley.ECObjects.Expressions
{
    public class ECEvaluationResult
    {
        public ECEvaluationResult(object nativeValue) { NativeValue = nativeValue; }

        public object NativeValue { get; }
    }
}
