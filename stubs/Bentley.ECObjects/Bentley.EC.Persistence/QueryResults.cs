// Stand-in for Bentley.EC.Persistence.QueryResults (EC framework): the instances a query found, in pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence
{
    public class QueryResults : Bentley.Collections.PageableContainer<IECInstance>, IDisposable
    {
        /// <summary>Supplies the found instances to the container.</summary>
        sealed class ListSupplier : Bentley.Collections.IPageableContainerDataSupplier<IECInstance>
        {
            readonly List<IECInstance> items;
            public ListSupplier(List<IECInstance> items) { this.items = items; }
            public IEnumerable<IECInstance> GetItems() => items;
        }

        readonly List<IECInstance> instances;
        readonly int pageSize;
        int page;

        public QueryResults(List<IECInstance> instances, int pageSize)
            : base(instances.Count, pageSize, new ListSupplier(instances))
        {
            this.instances = instances;
            this.pageSize = pageSize > 0 ? pageSize : Math.Max(1, instances.Count);
        }

        /// <summary>The results an EC plugin's data supplier found for a query.</summary>
        public QueryResults(Bentley.ECSystem.Repository.RepositoryConnection connection, int count, int pageSize, Query.QueryResultsDataSupplier supplier, Query.ECQuery query)
            : this(supplier.LoadAll(), pageSize)
        {
        }

        public IECInstance this[int index] => instances[index];
        public IECInstance GetElement(int index) => instances[index];
        /// <summary>The query the results answer (set by the persistence service).</summary>
        public Query.ECQuery ContainerQuery { get; set; }
        public int PageCount => (instances.Count + pageSize - 1) / pageSize;
        public IEnumerable<IECInstance> ElementsInCurrentPage => instances.Skip(page * pageSize).Take(pageSize);

        public void GotoPage(int pageIndex) => page = pageIndex;

        public void Dispose() { }
    }
}
