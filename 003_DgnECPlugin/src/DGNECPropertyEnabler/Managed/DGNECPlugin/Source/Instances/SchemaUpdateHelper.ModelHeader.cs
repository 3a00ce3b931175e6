/*
 * Converts the ECInstances stored on the root model's header element from the source schema to the
 * target schema, in place. A ModelHeaderInstanceGatherer built from the schema map and source
 * schema is fed every instance loaded from the header and keeps those it collects. Each kept
 * instance then gets a target class, a new instance of it filled by InstanceTransformation, and a
 * replacement written back to the header.
 */
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Transformation;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
    // The member of SchemaUpdateHelper the persistence provider calls.
    internal sealed partial class SchemaUpdateHelper
    {
        /// <summary>
        /// Transforms the instances of the source schema stored on the model header of the connection's root model into
        /// instances of the target schema (the classes the schema map transforms), in place.
        /// </summary>
        internal static unsafe void TransformModelHeaderInstances (DgnRepositoryConnection dgnConnection, SchemaMap schemaMap, SchemaMapCollection schemaMaps, IECSchema sourceSchema, IECSchema targetSchema)
        {
            // When the gatherer reports nothing to traverse, the header is never read.
            ModelHeaderInstanceGatherer gatherer = new ModelHeaderInstanceGatherer (schemaMap, sourceSchema);
            if (gatherer.NoItemsToTraverse)
                return;

            // No model header element means there is nothing to transform.
            IElementRef* headerRef = global::Module1.dgnCache_getModelHeaderElementRef (dgnConnection.RootDgnCache);
            if (null == headerRef)
                return;

            foreach (IECInstance instance in ECInstancePersistenceManager.LoadAllECInstances (dgnConnection, headerRef, dgnConnection.RootModel, LoadModifiers.None, null))
                gatherer.CollectModelHeaderInstancesCallback (instance, null);

            foreach (IECInstance instance in gatherer.Instances)
            {
                ClassMap classMap = schemaMap.GetClassMapping (instance.ClassDefinition.Name);
                // The target class is the class map's target name when one is given, else the
                // source class's own name, so an unmapped class keeps its name.
                IECClass targetClass = targetSchema.GetClass (null != classMap && !string.IsNullOrEmpty (classMap.TargetClassName) ? classMap.TargetClassName : instance.ClassDefinition.Name);
                if (null == targetClass)
                    throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (instance.ClassDefinition.Name, targetSchema.FullName));

                IECInstance transformed = targetClass.CreateInstance ();
                string hintMessage;
                // A failed transform throws with the hint, and instances replaced earlier in the
                // loop stay replaced.
                if (!InstanceTransformation.Transform (classMap, instance, transformed, schemaMaps, out hintMessage))
                    throw ThrowingPolicy.Apply (new ProgrammerException ("The model header ECInstance " + instance.InstanceId + " could not be transformed: " + hintMessage));
                // The transformed instance is written under the local key taken from the source
                // instance's id.
                ECXAttributesManager.ReplaceInstance (headerRef, Utils.GetLocalKey (instance.InstanceId), transformed);
            }
        }
    }
}
