using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Transformation;
using System.Collections.Generic;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Internal use data structure to communicate information between text field update code and StrategyComponents.
    /// </summary>
    internal struct TextFieldUpdateContext
        {
        /// <summary>
        /// Maps each modified schema to its SchemaMap. The struct holds only a reference, so copies
        /// share the same dictionary.
        /// </summary>
        public IDictionary<IECSchema, SchemaMap> ModifiedSchemas;
        }
    }
