// Stand-in for Bentley.ECObjects.Transformation.SchemaMapFactory (EC framework: schema transformation): maps the
// schemas of one graph onto those of another by schema name: a schema only in the target is added, one only in the
// source deleted, one in both updated (transformed when its version changes), class by class by name.
using System.Linq;

namespace Bentley.ECObjects.Transformation
{
    /// <summary>
    /// Pairs graph nodes by primary schema name: an unmatched source gives a Delete map, a matched
    /// one an Update map with a ClassMap per source class, transformed when full names differ;
    /// target-only schemas get Add maps. Example: Foo.01.00 against Foo.01.01 needs a transform.
    /// </summary>
    public static class SchemaMapFactory
    {
        public static SchemaMapCollection GenerateSchemaMaps(SchemaGraphNodeDictionary sourceGraph, SchemaGraphNodeDictionary targetGraph)
        {
            var maps = new SchemaMapCollection();
            foreach (var source in sourceGraph.Values)
            {
                var target = targetGraph.Values.FirstOrDefault(t => t.PrimarySchema.Name == source.PrimarySchema.Name);
                var map = new SchemaMap { SourceSchema = source.PrimarySchema, SourceSchemaFullName = source.PrimarySchema.FullName };
                if (target == null)
                {
                    map.MappingType = MappingType.Delete;
                    maps.Add(map);
                    continue;
                }
                map.TargetSchemaFullName = target.PrimarySchema.FullName;
                map.MappingType = MappingType.Update;
                map.RequiresTransform = source.PrimarySchema.FullName != target.PrimarySchema.FullName;
                foreach (var sourceClass in source.PrimarySchema.GetClasses())
                {
                    var targetClass = target.PrimarySchema.GetClass(sourceClass.Name);
                    var classMap = new ClassMap
                    {
                        SourceClassName = sourceClass.Name,
                        TargetClassName = targetClass?.Name,
                        TargetSchemaFullName = target.PrimarySchema.FullName,
                        MappingType = targetClass == null ? MappingType.Delete : MappingType.Update,
                        RequiresTransform = map.RequiresTransform,
                    };
                    map.ClassMaps[sourceClass.Name] = classMap;
                    if (sourceClass is Bentley.ECObjects.Schema.IECRelationshipClass) map.RelationshipMappings.Add(classMap);
                }
                map.HasNewElements = target.PrimarySchema.GetClasses().Any(c => source.PrimarySchema.GetClass(c.Name) == null)
                    || map.RequiresTransform;
                maps.Add(map);
            }
            foreach (var target in targetGraph.Values.Where(t => !sourceGraph.Values.Any(s => s.PrimarySchema.Name == t.PrimarySchema.Name)))
                maps.Add(new SchemaMap { TargetSchemaFullName = target.PrimarySchema.FullName, SourceSchemaFullName = target.PrimarySchema.FullName, MappingType = MappingType.Add });
            return maps;
        }
    }
}
