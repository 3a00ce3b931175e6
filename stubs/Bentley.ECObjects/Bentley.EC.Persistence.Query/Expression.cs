// Stand-in for Bentley.EC.Persistence.Query.Expression (EC framework): compares the value of a property, named by its
// access string, with a value (as strings).
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence.Query
{
    public class Expression : WhereCriterion
    {
        readonly RelationalOperator op;
        readonly string accessString;
        readonly object value;

        public Expression(RelationalOperator op, string accessString, object value)
        {
            this.op = op;
            this.accessString = accessString;
            this.value = value;
        }

        public override bool Matches(IECInstance instance)
        {
            var found = instance[accessString];
            bool equal = found != null && !found.IsNull && found.StringValue == System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return op == RelationalOperator.EQ ? equal : !equal;
        }
    }
}
