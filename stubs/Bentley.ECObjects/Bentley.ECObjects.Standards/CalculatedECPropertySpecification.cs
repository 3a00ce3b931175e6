// Stand-in for Bentley.ECObjects.Standards.CalculatedECPropertySpecification (EC framework): the custom attribute
// that makes a property's value calculated from an EC expression.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Standards
{
    public class CalculatedECPropertySpecification
    {
        public CalculatedECPropertySpecification(IECInstance attribute)
        {
            Attribute = attribute;
        }

        /// <summary>The custom attribute instance this specification reads.</summary>
        public IECInstance Attribute { get; }
    }
}
