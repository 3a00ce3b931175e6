// Stand-in for Bentley.OPMS.Client.MSHelpers.McsEcFilter (OpenPlant model server helpers): a filter on the instances of
// a schema: by options, or by the properties that must be there.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.OPMS.Client.MSHelpers
{
    public class McsEcFilter
    {
        readonly IECSchema schema;
        readonly McsEcFilterOptions options;
        readonly List<string> properties;

        public McsEcFilter(IECSchema schema, McsEcFilterOptions options)
        {
            this.schema = schema;
            this.options = options;
        }

        public McsEcFilter(IECSchema schema, List<string> selectProperties)
        {
            this.schema = schema;
            properties = selectProperties;
        }

        /// <summary>Whether the instance passes: a class of the schema, with a GUID when asked, with the selected properties.</summary>
        public bool Accepts(IECInstance instance)
        {
            if (schema != null && schema.GetClass(instance.ClassDefinition.Name) == null) return false;
            if ((options & McsEcFilterOptions.OnlyInstancesWithGUID) != 0)
            {
                var guid = instance.GetPropertyValue("GUID");
                if (guid == null || guid.IsNull) return false;
            }
            if ((options & McsEcFilterOptions.OnlyModifiableInstances) != 0 && instance.IsReadOnly) return false;
            if (properties != null)
                foreach (var name in properties)
                    if (instance.ClassDefinition[name] == null) return false;
            return true;
        }
    }
}
