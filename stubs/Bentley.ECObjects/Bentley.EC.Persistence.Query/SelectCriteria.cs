// Stand-in for Bentley.EC.Persistence.Query.SelectCriteria (EC framework): what a query loads of the found instances.
using System.Collections.Generic;

namespace Bentley.EC.Persistence.Query
{
    public class SelectCriteria
    {
        public SelectCriteria() { }

        public SelectCriteria(bool selectAllProperties)
        {
            SelectAllProperties = selectAllProperties;
        }

        public bool SelectAllProperties { get; set; }
        /// <summary>The properties to load (all when SelectAllProperties).</summary>
        public List<Bentley.ECObjects.Schema.IECProperty> SelectedProperties { get; set; } = new List<Bentley.ECObjects.Schema.IECProperty>();
        public List<RelatedInstanceSelectCriteria> SelectedRelatedInstances { get; } = new List<RelatedInstanceSelectCriteria>();
    }
}
