// Stand-in for the class enumeration of the EC framework's IECSchema (foreach over a schema, GetDomainClasses).
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public static class ECSchemaExtensions
    {
        public static IEnumerator<IECClass> GetEnumerator(this IECSchema schema) => ((IEnumerable<IECClass>)schema.GetClasses()).GetEnumerator();

        /// <summary>The classes that are neither structs nor relationships.</summary>
        public static IECClass[] GetDomainClasses(this IECSchema schema) =>
            schema.GetClasses().Where(c => !c.IsStruct && !(c is IECRelationshipClass)).ToArray();
    }
}
