// Stand-in for Bentley.EC.Persistence.Query.ECQuery (EC framework): a query for instances of the classes it searches.
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public class ECQuery
    {
        public ECQuery(IECClass[] searchClasses)
        {
            SearchClasses = searchClasses;
        }

        public ECQuery() : this(new IECClass[0]) { }

        public ECQuery(IECClass searchClass) : this(new IECClass[] { searchClass }) { }

        public ECQuery(System.Collections.Generic.IList<IECClass> searchClasses) : this(System.Linq.Enumerable.ToArray(searchClasses)) { }

        public IECClass[] SearchClasses { get; private set; }

        /// <summary>The search classes whose derived classes are searched too.</summary>
        public System.Collections.Generic.List<IECClass> PolymorphicSearchClasses { get; } = new System.Collections.Generic.List<IECClass>();
        public SelectCriteria SelectClause { get; } = new SelectCriteria();
        public WhereCriteria WhereClause { get; } = new WhereCriteria();
        /// <summary>The properties that order the results (none unless added).</summary>
        public OrderByCriterion OrderBy { get; } = new OrderByCriterion();
        /// <summary>Extended data of the query ("SelectAllFromDatabase" = "yes" selects every instance).</summary>
        public System.Collections.Generic.IDictionary<string, object> ExtendedDataValueSetter { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public System.Collections.Generic.IDictionary<string, object> ExtendedData => ExtendedDataValueSetter;

        /// <summary>Adds a search class (polymorphic: its derived classes are searched too).</summary>
        public void AddSearchClass(IECClass ecClass) => AddSearchClass(ecClass, true);

        public void AddSearchClass(IECClass ecClass, bool polymorphic)
        {
            SearchClasses = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(SearchClasses, ecClass));
            if (polymorphic) PolymorphicSearchClasses.Add(ecClass);
        }
    }
}
