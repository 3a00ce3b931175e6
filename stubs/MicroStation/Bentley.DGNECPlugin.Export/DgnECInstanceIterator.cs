// Stand-in for Bentley.DGNECPlugin.Export.DgnECInstanceIterator (DGN EC plugin export API): the instances of a
// connection's repository that pass a filter.
using System;
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;
using Bentley.OPMS.Client.MSHelpers;

namespace Bentley.DGNECPlugin.Export
{
    public class DgnECInstanceIterator : IEnumerable<IECInstance>, IDisposable
    {
        readonly RepositoryConnection connection;
        readonly McsEcFilter filter;

        /// <summary>
        /// Only connection and filter are kept; schema, model ref, includeReferences and extended
        /// parameters are ignored, unlike the real iterator.
        /// </summary>
        public DgnECInstanceIterator(RepositoryConnection connection, IECSchema schema, IntPtr modelRef, bool includeReferences, McsEcFilter filter, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            this.connection = connection;
            this.filter = filter;
        }

        public IEnumerator<IECInstance> GetEnumerator()
        {
            if (connection == null) yield break;
            foreach (var instance in connection.Instances.ToArray())
                if (filter == null || filter.Accepts(instance)) yield return instance;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }
}
