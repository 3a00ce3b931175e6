// Stand-in for Bentley.ECObjects.Instance.ECInstanceDifferences (EC framework): the primitive property values in which
// two instances differ.
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public static class ECInstanceDifferences
    {
        public class DifferenceList : List<string>
        {
            public bool IsEmpty => Count == 0;
            public IEnumerable<string> DifferenceAccessStrings => this;
        }

        /// <summary>The access strings of the primitive values that are not the same in both instances.</summary>
        public static DifferenceList GetInstanceDifferences(IECInstance first, IECInstance second)
        {
            var differences = new DifferenceList();
            if (first == null || second == null) return differences;
            foreach (var value in first)
            {
                if (value == null || !value.IsPrimitive) continue;
                var other = second.GetPropertyValue(value.AccessString);
                string a = value.IsNull ? null : value.StringValue;
                string b = other == null || other.IsNull ? null : other.StringValue;
                if (a != b) differences.Add(value.AccessString);
            }
            return differences;
        }

        /// <summary>The values in which the instances of the same class in the two lists differ (class:access string).</summary>
        public static DifferenceList GetDifferences(ECInstanceList first, ECInstanceList second)
        {
            var differences = new DifferenceList();
            if (first == null || second == null) return differences;
            foreach (var instance in first)
            {
                var other = second.GetInstanceByClassName(instance.ClassDefinition.Name);
                foreach (var accessString in GetInstanceDifferences(instance, other))
                    differences.Add(instance.ClassDefinition.Name + ":" + accessString);
            }
            return differences;
        }
    }
}
