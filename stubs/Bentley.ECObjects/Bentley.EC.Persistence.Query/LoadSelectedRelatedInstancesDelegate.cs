// Stand-in for Bentley.EC.Persistence.Query.LoadSelectedRelatedInstancesDelegate (EC framework: queries): loads the
// related instances a query's select clause asks for onto a found instance.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence.Query
{
    public delegate void LoadSelectedRelatedInstancesDelegate(RepositoryConnection connection, IECInstance instance, SelectCriteria selectClause, LoadModifiers loadModifiers,
        Dictionary<string, IECInstance> instancesDictionary, object evaluator, IExtendedParameters extendedParameters);
}
