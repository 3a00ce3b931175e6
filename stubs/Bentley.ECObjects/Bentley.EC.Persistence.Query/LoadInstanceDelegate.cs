// Stand-in for Bentley.EC.Persistence.Query.LoadInstanceDelegate (EC framework: queries): loads the instances of the
// given ids (a page of query results) into results.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence.Query
{
    public delegate void LoadInstanceDelegate(object evaluator, string[] instanceIds, IList<IECInstance> results);
}
