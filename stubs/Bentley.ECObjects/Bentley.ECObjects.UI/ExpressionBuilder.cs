// Stand-in for Bentley.ECObjects.UI.ExpressionBuilder (EC framework control): edits an expression, with the symbol sets
// it needs, and shows its value evaluated with the symbol manager's providers (or the failure text).
using System.Collections.Specialized;
using System.Windows.Forms;
using Bentley.ECObjects.Expressions;

namespace Bentley.ECObjects.UI
{
    public class ExpressionBuilder : UserControl
    {
        readonly TextBox expressionBox = new TextBox { Dock = DockStyle.Top };
        readonly Label resultLabel = new Label { Dock = DockStyle.Fill };

        public ExpressionBuilder()
        {
            Controls.Add(resultLabel);
            Controls.Add(expressionBox);
            expressionBox.TextChanged += (sender, args) => Evaluate();
        }

        public ECSymbolProviderManager SymbolManager { get; set; }
        public object ContextObject { get; set; }
        public string EvaluationFailedString { get; set; }
        public StringCollection RequiredSymbolSets { get; } = new StringCollection();

        public bool DataIsReadOnly
        {
            get { return expressionBox.ReadOnly; }
            set { expressionBox.ReadOnly = value; }
        }

        public string Expression
        {
            get { return expressionBox.Text; }
            set { expressionBox.Text = value ?? ""; }
        }

        public void SetRequiredSymbolSets(string[] symbolSets)
        {
            RequiredSymbolSets.Clear();
            if (symbolSets != null) RequiredSymbolSets.AddRange(symbolSets);
        }

        void Evaluate()
        {
            try
            {
                var manager = SymbolManager as SymbolManager;
                var context = manager != null ? manager.CreateContext(ContextObject, RequiredSymbolSets) : new ECContext();
                resultLabel.Text = new ECEvaluator(context).EvaluateValueExpression(Expression)?.NativeValue?.ToString();
            }
            catch (System.Exception)
            {
                resultLabel.Text = EvaluationFailedString;
            }
        }
    }
}
