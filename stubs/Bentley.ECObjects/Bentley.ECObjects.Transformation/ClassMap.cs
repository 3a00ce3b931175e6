// Stand-in for Bentley.ECObjects.Transformation.ClassMap (EC framework: schema transformation): how one class maps
// onto a class of the new schema version.
namespace Bentley.ECObjects.Transformation
{
    public class ClassMap
    {
        public string SourceClassName { get; set; }
        public string TargetClassName { get; set; }
        public string TargetSchemaFullName { get; set; }
        public MappingType MappingType { get; set; }
        public bool RequiresTransform { get; set; }
    }
}
