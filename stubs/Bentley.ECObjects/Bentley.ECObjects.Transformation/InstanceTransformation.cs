// Stand-in for Bentley.ECObjects.Transformation.InstanceTransformation (EC framework: schema transformation): copies
// an instance of a source class into an instance of the class it maps onto: its id and the values of the properties
// both classes have (by name).
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Transformation
{
    public static class InstanceTransformation
    {
        public static bool Transform(ClassMap classMap, IECInstance source, IECInstance target, SchemaMapCollection schemaMaps, out string hintMessage)
        {
            hintMessage = null;
            if (source == null || target == null)
            {
                hintMessage = "no instance to transform";
                return false;
            }
            target.InstanceId = source.InstanceId;
            foreach (var property in target.ClassDefinition)
            {
                var value = source[property.Name];
                if (value == null || value.IsNull) continue;
                try { target[property.Name].NativeValue = value.NativeValue; }
                catch (System.Exception e)
                {
                    hintMessage = "property " + property.Name + ": " + e.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>Transforms a relationship instance (its ends are kept when asked).</summary>
        public static void Transform(ClassMap classMap, IECInstance source, IECInstance target, SchemaMapCollection schemaMaps, bool keepEnds)
        {
            Transform(classMap, source, target, schemaMaps, out _);
            if (keepEnds && source is IECRelationshipInstance sourceRelationship && target is IECRelationshipInstance targetRelationship)
            {
                targetRelationship.Source = sourceRelationship.Source;
                targetRelationship.Target = sourceRelationship.Target;
            }
        }
    }
}
