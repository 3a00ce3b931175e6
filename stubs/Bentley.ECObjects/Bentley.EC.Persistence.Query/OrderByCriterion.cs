// Stand-in for Bentley.EC.Persistence.Query.OrderByCriterion (EC framework: queries: the properties that order the
// results of a query, each ascending or descending, walked like an enumerator).
using System.Collections.Generic;

namespace Bentley.EC.Persistence.Query
{
    public class OrderByCriterion
    {
        /// <summary>One property of the ordering.</summary>
        public class OrderByProperty
        {
            public OrderByProperty(string propertyAccessor, bool ascending)
            {
                PropertyAccessor = propertyAccessor;
                Ascending = ascending;
            }

            public string PropertyAccessor { get; }
            public bool Ascending { get; }
        }

        readonly List<OrderByProperty> properties = new List<OrderByProperty>();
        int position = -1;

        public void Add(string propertyAccessor, bool ascending) => properties.Add(new OrderByProperty(propertyAccessor, ascending));

        public int Count => properties.Count;
        public OrderByProperty Current => properties[position];
        public IList<OrderByProperty> Properties => properties;

        public void Reset() => position = -1;
        public bool MoveNext() => ++position < properties.Count;
    }
}
