using System;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;


namespace Bentley.DGNECPlugin
{
    // The members of DgnRepositoryConnection that its callers use.
    public partial class DgnRepositoryConnection
    {
        /// <summary>
        /// The models the connection's queries scan (as DgnModelRef*): the root model and, as the connection's model
        /// scope says (ModelIterationMask/Depth), its references.
        /// </summary>
        internal unsafe IList<IntPtr> GetScopeModels ()
        {
            List<IntPtr> models = new List<IntPtr> ();
            // The mask and depth of the connection's model scope decide which references the
            // iterator returns.
            void* iterator = global::Module1.mdlModelRefIterator_create (RootModel, ModelIterationMask, ModelIterationDepth);
            // When no iterator can be made, only the root model is scanned.
            if (null == iterator)
            {
                models.Add ((IntPtr)RootModel);
                return models;
            }
            try
            {
                for (Bentley.Ustn.DgnModelRef* modelRef = global::Module1.mdlModelRefIterator_getNext (iterator); null != modelRef; modelRef = global::Module1.mdlModelRefIterator_getNext (iterator))
                    models.Add ((IntPtr)modelRef);
            }
            finally
            {
                // This is in finally so the iterator is released even when adding throws. It takes
                // the iterator's address.
                global::Module1.mdlModelRefIterator_free (&iterator);
            }
            return models;
        }

        /// <summary>
        /// The schema of that full name among those the schema references (at any depth); null when none is.
        /// </summary>
        static IECSchema LocateReferencedSchema (IECSchema schema, string schemaFullName)
        {
            return LocateReferencedSchema (schema, schemaFullName, new HashSet<IECSchema> ());
        }

        static IECSchema LocateReferencedSchema (IECSchema schema, string schemaFullName, HashSet<IECSchema> visited)
        {
            // The visited set stops cycles among references, so each schema is searched at most
            // once.
            if (null == schema || !visited.Add (schema))
                return null;
            ECSchema ecSchema = schema as ECSchema;
            // Only ECSchema exposes ReferencedSchemas, so any other IECSchema ends this branch of
            // the search.
            if (null == ecSchema)
                return null;
            foreach (IECSchema referenced in ecSchema.ReferencedSchemas)
            {
                // The full name or the short name matches. The search is depth first and returns
                // the first match.
                if (referenced.FullName == schemaFullName || referenced.Name == schemaFullName)
                    return referenced;
                IECSchema found = LocateReferencedSchema (referenced, schemaFullName, visited);
                if (null != found)
                    return found;
            }
            return null;
        }
    }
}
