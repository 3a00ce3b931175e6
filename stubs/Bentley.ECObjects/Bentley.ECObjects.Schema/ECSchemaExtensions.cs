// Stand-in for the class enumeration of the EC framework's IECSchema (foreach over a schema, GetDomainClasses).
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public static class ECSchemaExtensions
    {
        public static IEnumerator<IECClass> GetEnumerator(this IECSchema schema) => ((IEnumerable<IECClass>)schema.GetClasses()).GetEnumerator();

        /// <summary>All the relationship classes of the schema.</summary>
        public static IECRelationshipClass[] GetRelationshipClasses(this IECSchema schema) =>
            schema.GetClasses().OfType<IECRelationshipClass>().ToArray();

        public static IECSchema[] GetReferencedSchemas(this IECSchema schema) =>
            schema is ECSchema ecSchema ? ecSchema.ReferencedSchemas.ToArray() : new IECSchema[0];

        extension(IECSchema schema)
        {
            public bool IsSupplemented => schema is ECSchema s && s.SupplementalInformation != null;
            public SupplementalSchemaInfo SupplementalInformation => (schema as ECSchema)?.SupplementalInformation;
        }

        /// <summary>The classes that are neither structs nor relationships.</summary>
        /// <summary>The relationship classes of the schema (and of the other schemas given) that allow the class, or one
        /// of its base classes, at the given end; restricted to those allowing relatedClass at the other end when it is
        /// given.</summary>
        public static IECRelationshipClass[] GetRelationshipClasses(this IECSchema schema, IECClass ecClass, RelationshipEndpoint endpoint, IECClass relatedClass, IECSchema[] otherSchemas)
        {
            bool Allows(ECRelationshipConstraint end, IECClass c) => end.GetClasses().Any(k => c.Is(k.Class));
            return new[] { schema }.Concat(otherSchemas ?? new IECSchema[0]).SelectMany(s => s.GetClasses()).OfType<IECRelationshipClass>()
                .Where(r => endpoint != RelationshipEndpoint.Target && Allows(r.Source, ecClass) && (relatedClass == null || Allows(r.Target, relatedClass))
                         || endpoint != RelationshipEndpoint.Source && Allows(r.Target, ecClass) && (relatedClass == null || Allows(r.Source, relatedClass)))
                .ToArray();
        }

        public static IECClass[] GetDomainClasses(this IECSchema schema) =>
            schema.GetClasses().Where(c => !c.IsStruct && !(c is IECRelationshipClass)).ToArray();
    }
}
