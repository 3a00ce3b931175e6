/*
 * Three IECDeserializationFilter implementations each answer the schema, class and property
 * acceptance checks for DGN-stored EC data. TraversalFilter narrows loading by schema name, class
 * list, persistence strategy or property names, and can refuse every property through one
 * load-modifier bit. GatherClassesTraversalFilter appends each class it is offered to an internal
 * list. GatherInstanceInfoFilter counts classes into a dictionary owned by the caller. Both
 * gathering filters refuse every property, and the counting filter also refuses every class, so
 * they enumerate without reading data.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.XML;
using Bentley.Exceptions;
using Bentley.Collections;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.Logging;

namespace Bentley.DGNECPlugin
    {
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // TraversalFilter     11/2009
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    internal class TraversalFilter : IECDeserializationFilter
        {
        /// <summary>
        /// These public fields act as optional restrictions, where null means no restriction. Both
        /// constructors leave m_schemaName and m_classes null, so those two only take effect when a
        /// caller assigns them afterwards.
        /// </summary>
        public String              m_schemaName;
        public List<IECClass>      m_classes;
        public DgnRepositoryConnection m_dgnConnection;
        public Boolean             m_suppressOptionalECProperties;
        public IList<string>        m_propertiesNames;
        public PersistenceStrategy m_persistenceStrategy;
        private void HandleLoadModifiers (LoadModifiers loadModifiers)
            {
            // Only bit 8 of the modifiers matters here. For example, a value of 0x100 shifts to 1
            // and masks to 1, which sets suppression, while 0x0FF gives 0 and leaves properties
            // allowed.
            int optionalPropertiesModifier = ((int) loadModifiers >> 8) & 0x0001;
            m_suppressOptionalECProperties = optionalPropertiesModifier == 1;    
            }
        /// <summary>
        /// With this constructor, schema acceptance falls through to
        /// DgnRepositoryConnection.SupportsSchema unless m_schemaName or m_classes is assigned
        /// later.
        /// </summary>
        public TraversalFilter (PersistenceStrategy strategy, DgnRepositoryConnection repository, LoadModifiers loadModifiers)
            { m_schemaName = null; m_classes = null; m_dgnConnection = repository; m_propertiesNames = null; m_persistenceStrategy = strategy; HandleLoadModifiers (loadModifiers);}

        /// <summary>
        /// With no connection or strategy, every schema and class passes unless the public fields
        /// are set later, and only the listed property names pass.
        /// </summary>
        public TraversalFilter (IList<string> propertiesNames, LoadModifiers loadModifiers)
            { m_schemaName = null; m_classes = null; m_dgnConnection = null; m_propertiesNames = propertiesNames; m_persistenceStrategy = null; HandleLoadModifiers (loadModifiers);}

        /*********************************************************
        * Implements functions IECDeserializationFilter::AcceptableSchema, IECDeserializationFilter::AcceptableClass, IECDeserializationFilter::AcceptableProperty 
        *
        *********************************************************/
        public virtual Boolean AcceptableSchema (IECSchema schema)
            {
            return AcceptableSchema (schema.Name, schema.VersionMajor, schema.VersionMinor);
            }

        /// <summary>
        /// The checks run in a fixed priority. A set schema name decides alone with a
        /// case-sensitive string.Compare. Otherwise the class list decides by each class's schema
        /// name. Only the strategy branch uses the version numbers.
        /// </summary>
        public Boolean AcceptableSchema (String schemaName, Int32 versionMajor, Int32 versionMinor)
            {
            // This function is called a lot and is a performance bottleneck. I tried various methods of simplifying it but each method had different performance images for the retail and debug code. Currently this is the fastest version.
            if (null != m_schemaName)
                return 0 == string.Compare (m_schemaName, schemaName);

            if (null != m_classes)
                {
                foreach (IECClass ecClass in m_classes)
                    {
                    if (ecClass.Schema.Name.Equals (schemaName))
                        return true;
                    }
                return false;
                }
            // Both a connection and a strategy are required, so the property-list constructor
            // never reaches this branch.
            if ((null != m_dgnConnection) && (null != m_persistenceStrategy))
                return DgnRepositoryConnection.SupportsSchema (m_persistenceStrategy, schemaName, versionMajor, versionMinor);

            // When no restriction is set, every schema is accepted.
            return true;
            }

        public virtual Boolean AcceptableClass (IECSchema schema, string className)
            {
            // A null class list accepts every class. Otherwise only the name is compared,
            // case-sensitively, and the schema argument is ignored, so a same-named class from
            // another schema also matches.
            if (null == m_classes)
                return true;
            foreach (IECClass ecClass in m_classes)
                {
                if (ecClass.Name.Equals (className))
                    return true;
                }
            return false;
            }

        public virtual Boolean AcceptableProperty (IECNamedValueContainer container, string propertyName)
            {
            // Suppression outranks the property list: while it is set, no property is accepted,
            // even one that is listed.
            if (m_suppressOptionalECProperties)
                return false;

            // A non-null but empty list accepts no property at all.
            if (null != m_propertiesNames)
                return m_propertiesNames.Contains (propertyName);

            return true;
            }
        } // End of TraversalFilter


    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // GatherClassesTraversalFilter     1/2010
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    internal class GatherClassesTraversalFilter : IECDeserializationFilter
        {
        private DgnRepositoryConnection m_connection;
        private PersistenceStrategy     m_persistenceStrategy;
        private List<IECClass> m_classes;
        private Boolean        m_callCallback;
        /// <summary>
        /// m_classes starts empty and grows by one entry on each AcceptableClass call, so a class
        /// offered twice appears twice.
        /// </summary>
        public GatherClassesTraversalFilter (PersistenceStrategy strategy, DgnRepositoryConnection connection, Boolean callCallback) {m_connection =  connection; m_persistenceStrategy = strategy; m_classes = new List<IECClass>(); m_callCallback = callCallback;}

        /*********************************************************
        * Implements functions IECDeserializationFilter::AcceptableSchema, IECDeserializationFilter::AcceptableClass, IECDeserializationFilter::AcceptableProperty 
        *
        *********************************************************/
        public virtual Boolean AcceptableSchema (IECSchema schema)
            {
            // Only the connection is tested before delegating; without a connection every schema
            // passes.
            if (null != m_connection)
                return DgnRepositoryConnection.SupportsSchema (m_persistenceStrategy, schema.Name, schema.VersionMajor, schema.VersionMinor);

            return true;
            }

        public virtual Boolean AcceptableClass (IECSchema schema, string className)
            {
            // Whatever the schema returns for the name is recorded before answering. The returned
            // m_callCallback, fixed at construction, is the acceptance answer for every class.
            m_classes.Add (schema.GetClass (className));
			return m_callCallback;
            }

        public virtual Boolean AcceptableProperty (IECNamedValueContainer container, string propertyName)
            {
            // No property is ever accepted by this filter.
            return false;
            }
        } // End of GatherClassesTraversalFilter



    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // GatherInstanceInfoFilter     6/2010
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    internal class GatherInstanceInfoFilter : IECDeserializationFilter
        {
        private IDictionary<IECClass, Int32> m_classCounts;
        private PersistenceStrategy          m_strategy;
        public GatherInstanceInfoFilter (PersistenceStrategy strategy, IDictionary<IECClass, Int32> instanceCounts)
            {
            // The dictionary is mutated in place, so counts accumulate in the caller's instance
            // and add onto any entries already present.
            m_classCounts = instanceCounts;
            if (null == strategy)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("strategy"));
            if (null == instanceCounts)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("instanceCounts"));

            m_strategy = strategy;
            }

        /*********************************************************
        * Implements functions IECDeserializationFilter::AcceptableSchema, IECDeserializationFilter::AcceptableClass, IECDeserializationFilter::AcceptableProperty 
        *
        *********************************************************/
        public virtual Boolean AcceptableSchema (IECSchema schema)
            {
            // Acceptance is delegated to the strategy's own instance method rather than to the
            // static connection check that the other filters use.
            return m_strategy.SupportsSchema (schema);
            }

        public virtual Boolean AcceptableClass (IECSchema schema, string className)
            {
            Utils.Assert (null != schema);
            Utils.Assert (null != className);

            // A class name unknown to the schema is logged and refused, and it is not counted.
            IECClass ecClass = schema[className];
            if (null == ecClass)
                {
                DgnECRepository.Log.error ("In GatherInstanceInfoFilter::AcceptableClass, ECClass named \"" + className + "\" was not found in ECSchema \"" + schema.FullName + "\".");
                return false;
                }

            Int32 count;
            // The first sighting of a class stores 1, and each later one adds 1, so a class seen
            // three times ends at 3.
            if (m_classCounts.TryGetValue (ecClass, out count))
                m_classCounts[ecClass] = count + 1;
            else
                m_classCounts[ecClass] = 1;

            // Don't 'read' the actual instance. This is just an enumeration to obtain counts.
            return false;
            }

        public virtual Boolean AcceptableProperty (IECNamedValueContainer container, string propertyName)
            {
            // Don't read properties. This is just an enumeration to obtain counts.
            return false;
            }
        } // End of GatherInstanceInfoFilter
}
