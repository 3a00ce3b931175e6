// Stand-in for Bentley.ECObjects.Instance.CalculatedECPropertyEvaluator (EC framework): evaluates calculated properties;
// a property is calculated when it carries the CalculatedECPropertySpecification custom attribute.
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public static class CalculatedECPropertyEvaluator
    {
        public static bool ExistsOn(IECProperty property) =>
            property != null && property.GetCustomAttributes("CalculatedECPropertySpecification") != null;
    }
}
