// Stand-in for Bentley.ECObjects.Expressions.ECEvaluator (EC framework): evaluates value expressions over the symbols
// of a context. An expression is a quoted string, a number, or SYMBOL.ACCESS (a property of the symbol's instances);
// parts joined by '&' are concatenated. A symbol or property that has no value evaluates to "NULL".
using System.Globalization;
using System.Text;

namespace Bentley.ECObjects.Expressions
{
    public class ECEvaluator
    {
        readonly ECContext context;

        public ECEvaluator(ECContext context)
        {
            this.context = context;
        }

        public ECEvaluationResult EvaluateValueExpression(string expression)
        {
            var parts = expression.Split('&');
            if (parts.Length == 1) return new ECEvaluationResult(EvaluateTerm(parts[0].Trim()));
            var text = new StringBuilder();
            foreach (var part in parts) text.Append(System.Convert.ToString(EvaluateTerm(part.Trim()), CultureInfo.InvariantCulture));
            return new ECEvaluationResult(text.ToString());
        }

        object EvaluateTerm(string term)
        {
            if (term.Length >= 2 && term[0] == '"' && term[term.Length - 1] == '"') return term.Substring(1, term.Length - 2);
            if (double.TryParse(term, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
            var dot = term.IndexOf('.');
            var symbol = dot > 0 ? context.GetSymbol(term.Substring(0, dot)) as InstanceListSymbol : null;
            return symbol?.GetValue(term.Substring(dot + 1)) ?? "NULL";
        }
    }
}
