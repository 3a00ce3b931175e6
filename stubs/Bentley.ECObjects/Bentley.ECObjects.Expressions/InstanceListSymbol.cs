// Stand-in for Bentley.ECObjects.Expressions.InstanceListSymbol (EC framework): a symbol whose members are the property
// values of a list of instances ("ActiveModel.Name").
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Expressions
{
    public class InstanceListSymbol
    {
        public InstanceListSymbol(string name, ECInstanceList instances)
        {
            Name = name;
            Instances = instances;
        }

        public string Name { get; }
        public ECInstanceList Instances { get; }

        /// <summary>The native value of the first instance's property with that access string, or null.</summary>
        public object GetValue(string accessString)
        {
            foreach (IECInstance instance in Instances)
            {
                var value = instance[accessString];
                if (value != null) return value.NativeValue;
            }
            return null;
        }
    }
}
