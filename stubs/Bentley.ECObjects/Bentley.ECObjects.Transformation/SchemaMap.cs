// Stand-in for Bentley.ECObjects.Transformation.SchemaMap (EC framework: schema transformation): how one schema maps
// onto its new version: the mapping of the schema itself and of each of its classes and relationship classes.
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Transformation
{
    public class SchemaMap : IECSchemaMap
    {
        public IECSchema SourceSchema { get; set; }
        public string SourceSchemaFullName { get; set; }
        public string TargetSchemaFullName { get; set; }
        public MappingType MappingType { get; set; }
        /// <summary>Whether instances of the source schema must be transformed into the target schema.</summary>
        public bool RequiresTransform { get; set; }
        /// <summary>Whether the target schema adds classes or properties.</summary>
        public bool HasNewElements { get; set; }
        /// <summary>The class mappings by source class name.</summary>
        public IDictionary<string, ClassMap> ClassMaps { get; } = new Dictionary<string, ClassMap>();
        public IList<ClassMap> RelationshipMappings { get; } = new List<ClassMap>();

        /// <summary>The mapping of that source class; null when the map has none.</summary>
        public ClassMap GetClassMapping(string sourceClassName) => ClassMaps.TryGetValue(sourceClassName, out var map) ? map : null;
    }
}
