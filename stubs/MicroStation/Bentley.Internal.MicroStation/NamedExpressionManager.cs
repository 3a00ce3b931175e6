// Stand-in for Bentley.Internal.MicroStation.NamedExpressionManager (MicroStation host API): the session's named
// expressions (the host adds them; those the active design file declares with "namedexpression NAME = EXPR" are
// found too) and their evaluation with the EC expression evaluator the host has loaded.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Bentley.ECObjects.Expressions;

namespace Bentley.Internal.MicroStation
{
    public static class NamedExpressionManager
    {
        static readonly List<NamedExpression> expressions = new List<NamedExpression>();

        /// <summary>The EC expression evaluator, once the host has loaded it (AddIn.LoadLibraryAddIn "bentley.expressionevaluator").</summary>
        public static ExpressionEvaluator ExpressionEvaluator { get; set; }

        public static void Add(NamedExpression expression) => expressions.Add(expression);

        /// <summary>The names of the expressions offered under the keyword (all when it is empty), sorted when asked.</summary>
        public static StringCollection LoadNamedExpressionsForListBox(bool includeLibraries, bool sorted, string keyword)
        {
            var names = expressions.Where(e => string.IsNullOrEmpty(keyword) || e.Keywords.Contains(keyword)).Select(e => e.Name);
            if (sorted) names = names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase);
            var result = new StringCollection();
            result.AddRange(names.ToArray());
            return result;
        }

        public static NamedExpression GetExpressionByName(string name) =>
            expressions.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? (HostStandIn.Session.ActiveFile.NamedExpressions.TryGetValue(name ?? "", out var text) ? new NamedExpression { Name = name, Expression = text } : null);

        /// <summary>
        /// Ignores dgnFile and searchLibraries in this stub, unlike the host, which searches that
        /// file and, when asked, its libraries.
        /// </summary>
        public static NamedExpression GetExpressionByNameAndFilePtr(string name, IntPtr dgnFile, bool searchLibraries) => GetExpressionByName(name);

        /// <summary>The expression's value, or null when no evaluator is loaded or the expression does not evaluate.</summary>
        public static object EvaluateExpression(string expression, object contextObject, StringCollection requiredSymbolSets)
        {
            if (ExpressionEvaluator == null) return null;
            try
            {
                var context = ExpressionEvaluator.SymbolManager.CreateContext(contextObject, requiredSymbolSets);
                return new ECEvaluator(context).EvaluateValueExpression(expression)?.NativeValue;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
