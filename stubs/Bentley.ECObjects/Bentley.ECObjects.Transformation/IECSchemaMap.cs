// Stand-in for Bentley.ECObjects.Transformation.IECSchemaMap (EC framework: schema transformation): how one schema maps
// onto its new version.
namespace Bentley.ECObjects.Transformation
{
    public interface IECSchemaMap
    {
        string SourceSchemaFullName { get; }
        string TargetSchemaFullName { get; }
        MappingType MappingType { get; }
        bool RequiresTransform { get; }
        ClassMap GetClassMapping(string sourceClassName);
    }
}
