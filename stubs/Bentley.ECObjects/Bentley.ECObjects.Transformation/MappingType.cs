// Stand-in for Bentley.ECObjects.Transformation.MappingType (EC framework: schema transformation): what a schema or
// class map does.
namespace Bentley.ECObjects.Transformation
{
    public enum MappingType
    {
        Undefined,
        Add,
        Delete,
        Update,
        ClassMapOnly,
        /// <summary>The schema is new (nothing to transform from).</summary>
        New,
    }
}
