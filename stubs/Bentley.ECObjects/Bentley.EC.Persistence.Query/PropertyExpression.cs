// Stand-in for Bentley.EC.Persistence.Query.PropertyExpression (EC framework): compares the instance's value of a
// property (as a string) with a value.
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public class PropertyExpression : WhereCriterion
    {
        readonly RelationalOperator op;
        readonly IECProperty property;
        readonly object value;

        public PropertyExpression(RelationalOperator op, IECProperty property, object value)
        {
            this.op = op;
            this.property = property;
            this.value = value;
        }

        /// <summary>The property compared.</summary>
        public IECProperty LeftSideProperty => property;

        public override bool Matches(IECInstance instance)
        {
            var found = instance[property.Name];
            bool equal = found != null && !found.IsNull && found.StringValue == System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return op == RelationalOperator.EQ ? equal : !equal;
        }
    }
}
