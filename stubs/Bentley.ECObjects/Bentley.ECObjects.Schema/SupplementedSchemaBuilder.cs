// Stand-in for Bentley.ECObjects.Schema.SupplementedSchemaBuilder (EC framework): merges supplemental schemas into a
// primary one: the custom attributes a supplemental schema sets on a class or property of the same name are added to
// the primary's.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public class SupplementedSchemaBuilder
    {
        public IECSchema BuildSchema(IECSchema primarySchema, ICollection<IECSchema> supplementalSchemas)
        {
            var primary = primarySchema as ECSchema;
            if (primary == null || supplementalSchemas == null) return primarySchema;
            foreach (var supplemental in supplementalSchemas)
                foreach (var supplementalClass in supplemental.GetClasses())
                {
                    var target = primary.GetClass(supplementalClass.Name) as ECClass;
                    if (target != null && supplementalClass is ECClass source)
                    {
                        target.CustomAttributes.AddRange(source.CustomAttributes);
                        foreach (var property in source.OfType<ECProperty>())
                            if (target[property.Name] is ECProperty targetProperty)
                                targetProperty.CustomAttributes.AddRange(property.CustomAttributes);
                    }
                }
            primary.SupplementalInformation = new SupplementalSchemaInfo(supplementalSchemas.Select(s => s.FullName).ToArray());
            return primary;
        }
    }
}
