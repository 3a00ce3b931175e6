using Bentley.ECObjects.Schema;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Finds the PersistenceStrategy a connection registered for a schema.
    /// </summary>
    internal sealed class StrategyManager
    {
        static StrategyManager s_instance;

        StrategyManager ()
        {
        }

        internal static StrategyManager Instance
        {
            get
                {
                // Created on first use.
                if (null == s_instance)
                    s_instance = new StrategyManager ();
                return s_instance;
                }
        }

        /// <summary>
        /// The strategy of the schema; throws when the connection supports no such schema.
        /// </summary>
        internal static PersistenceStrategy GetPersistenceStrategy (DgnRepositoryConnection connection, IECSchema schema)
        {
            PersistenceStrategy strategy = connection.GetStrategy (schema);
            // A missing strategy means the connection has none for the schema. The method throws
            // rather than return null.
            if (null == strategy)
                throw ThrowingPolicy.Apply (new Bentley.EC.Persistence.Operations.SchemaNotSupportedException ("ECSchema " + schema + " is not supported in this connection: " + connection.ECConnection));
            return strategy;
        }
    }
}
