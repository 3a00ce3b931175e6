// Stand-in for Bentley.EC.Persistence.Query.QueryResultsDataSupplier (EC framework: queries): the instances an EC
// plugin found for a query, by instance id. With paging, the found instances hold only their ids and are loaded
// through loadInstance when read; the related instances the select clause asks for are loaded through
// loadSelectedRelatedInstances.
using System.Collections.Generic;
using System.Linq;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence.Query
{
    public class QueryResultsDataSupplier
    {
        readonly RepositoryConnection connection;
        readonly Dictionary<string, IECInstance> instances;
        readonly LoadSelectedRelatedInstancesDelegate loadSelectedRelatedInstances;
        readonly LoadInstanceDelegate loadInstance;
        readonly object evaluator;
        readonly LoadModifiers loadModifiers;
        readonly SelectCriteria selectCriteria;
        readonly int pageSize;
        readonly IExtendedParameters contextMap;

        public QueryResultsDataSupplier(RepositoryConnection connection, Dictionary<string, IECInstance> instances, LoadSelectedRelatedInstancesDelegate loadSelectedRelatedInstances,
            LoadInstanceDelegate loadInstance, object evaluator, LoadModifiers loadModifiers, SelectCriteria selectCriteria, int pageSize, IExtendedParameters contextMap)
        {
            this.connection = connection;
            this.instances = instances;
            this.loadSelectedRelatedInstances = loadSelectedRelatedInstances;
            this.loadInstance = loadInstance;
            this.evaluator = evaluator;
            this.loadModifiers = loadModifiers;
            this.selectCriteria = selectCriteria;
            this.pageSize = pageSize;
            this.contextMap = contextMap;
        }

        /// <summary>A page size other than "everything" means that the found instances are loaded page by page.</summary>
        public static bool UsePaging(int pageSize) => pageSize > 0 && pageSize != int.MaxValue;

        public int Count => instances.Count;

        /// <summary>The found instances, loaded, with the related instances the select clause asks for.</summary>
        public List<IECInstance> LoadAll()
        {
            var results = new List<IECInstance>();
            if (UsePaging(pageSize) && loadInstance != null)
                loadInstance(evaluator, instances.Keys.ToArray(), results);
            else
                results.AddRange(instances.Values);
            if (loadSelectedRelatedInstances != null)
                foreach (var instance in results)
                    loadSelectedRelatedInstances(connection, instance, selectCriteria, loadModifiers, instances, evaluator, contextMap);
            return results;
        }
    }
}
