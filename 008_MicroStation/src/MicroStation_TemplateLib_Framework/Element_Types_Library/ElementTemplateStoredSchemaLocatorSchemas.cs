/*
 * Finds a schema by name among the schemas stored in the DGN file of the locator's model, with a
 * flag that turns any nested call during the lookup into a null result.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
{
    // The locater finds the schemas stored in the template library's file.
    internal partial class ElementTemplateStoredSchemaLocator
    {
        public virtual unsafe IECSchema LocateSchema (string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType, IECSchema parentSchema, object context)
        {
            // While a lookup is running, any call back into this locator returns null instead of
            // recursing.
            if (m_locating || null == m_modelRef)
                return null;
            m_locating = true;
            try
            {
                Bentley.DgnFile* dgnFile = Mdl.mdlModelRef_getDgnFile (m_modelRef);
                if (null == dgnFile)
                    return null;
                // Only the name is compared; the version and match type are ignored, and the first
                // schema with that name wins.
                foreach (IECSchema schema in ECXDataTreeNode.GetStoredSchemas (dgnFile))
                    if (schema.Name == schemaName)
                        return schema;
                return null;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the next lookup
                // is not blocked.
                m_locating = false;
            }
        }
    }
}
