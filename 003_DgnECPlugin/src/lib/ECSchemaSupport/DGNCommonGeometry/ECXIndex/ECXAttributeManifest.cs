using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Encapsulates a collection of ECXBlockSet metadata which identifies which ECDSchemas are used in the ECX of a given element.
    /// Use the GetManifest method in the ECXIndex to get a manifest of schemas currently in use for a set of models.
    /// The ECXIndex also provides methods to assist in migrating indexed ECX from one schema to another.
    /// </summary>
    public struct ECXAttributeManifest
        {
        /// <summary>
        /// Dictionary of schemas in use. Key is schema, value is an object that was/is used to index the schema.
        /// Value object must support GetHashCode and Equals or implement IECXAttributeManifestKey.
        /// </summary>
        internal IDictionary<IECSchema, object> m_schemasUsed;
        }
    }
