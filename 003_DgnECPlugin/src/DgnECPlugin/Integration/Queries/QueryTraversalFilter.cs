using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Exceptions;
using System.Diagnostics;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The query traversal filter class
    /// </summary>
    internal class QueryTraversalFilter : IECDeserializationFilter, IECInstancePropertyCount, IClassFiltering
    {
        #region private fields
        private bool    m_suppressOptionalECProperties;
        private bool    m_suppressECProperties;
        private bool    m_selectAllProperties;
        private bool    m_classFiltering;
        private bool    m_schemaFiltering;
        private IDictionary<QualifiedECClassName, IECClass>     m_acceptableClasses;
        private IDictionary<QualifiedECClassName, int>          m_classesCountProperty;
        private IDictionary<string, bool>       m_acceptableProperties;
        private IDictionary<IECSchema, bool>    m_acceptableSchemas;
        private RelatedInstanceSelectCriteria   m_relatedInstanceSelectCriteria;
        #endregion

        #region constructors
        /// <summary>
        /// Initialize the class with selected properties
        /// </summary>
        /// <param name="properties">The properties to be selected (may be null). Any properties not selected my be returned to reduce memory consumption.</param>
        /// <param name="loadModifiers">The load modifiers to use.</param>
        private void        InitAcceptableProperties (IList<string> properties, LoadModifiers loadModifiers)
        {
            // Bit 8 of the load modifiers selects suppression. For example, 0x0100 or 0x0300
            // shifts to an odd value and gives true, while 0x0200 gives false.
            m_suppressOptionalECProperties = (byte)(((int)loadModifiers >> 8) & 0x0001) == (byte) 1;

            // When optional properties are suppressed, the property list is ignored and the
            // dictionary stays null. A null list also leaves it null, which means every property
            // is acceptable.
            if (null != properties && ! m_suppressOptionalECProperties)
            {
                // An empty list produces an empty dictionary, and SuppressPropertiesLoad then
                // reports true. An empty selection loads nothing, while a null selection loads
                // everything.
                m_acceptableProperties = new Dictionary<string, bool>();
                // Duplicate names collapse, so the list "A", "B", "A" gives two entries.
                // PropertyCount returns that count.
                foreach (string prop in properties)
                    {
                    if (!m_acceptableProperties.ContainsKey(prop))
                        m_acceptableProperties.Add (prop, true);
                    }
                }

            // This caches per-class property counts. It is always created, because PropertyCount
            // relies on it whenever no selection exists.
            m_classesCountProperty = new Dictionary<QualifiedECClassName, int>();

            m_suppressECProperties = false;
            }

        public QueryTraversalFilter (IList<string> properties, LoadModifiers loadModifiers)
            {
            m_acceptableClasses = null;
            m_acceptableSchemas = null;
            InitAcceptableProperties (properties, loadModifiers);
            }

        /// <summary>
        /// Initialize the class with acceptable schemas.
        /// </summary>
        /// <param name="acceptableSchemas">The acceptable schemas.</param>
        /// <param name="properties">The properties to be selected (may be null). Any properties not selected my be returned to reduce memory consumption.</param>
        /// <param name="loadModifiers">The load modifiers to use.</param>
        public QueryTraversalFilter (IDictionary<IECSchema, bool> acceptableSchemas, IList<string> properties, LoadModifiers loadModifiers)
            {
            if (null == acceptableSchemas)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("acceptableSchemas"));
            // This turns on schema filtering only. Class filtering stays off, and every class is
            // accepted.
            m_schemaFiltering	= true;			

            m_acceptableClasses = null;
            m_acceptableSchemas = acceptableSchemas;
            InitAcceptableProperties (properties, loadModifiers);
            }

        public QueryTraversalFilter (IDictionary<IECSchema, bool> acceptableSchemas, IDictionary<QualifiedECClassName, IECClass> acceptableClasses, IList<string> properties, LoadModifiers loadModifiers)
            {
            if (null == acceptableSchemas)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("acceptableSchemas"));
            if (null == acceptableClasses)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("acceptableClasses"));
            m_classFiltering	= true;			
            m_schemaFiltering	= true;			

            m_acceptableClasses	= acceptableClasses;
            m_acceptableSchemas	= acceptableSchemas;
            InitAcceptableProperties (properties, loadModifiers);
            }
        #endregion

        #region public properties
        /// <summary>
        /// Gets/Sets whether or not to perform class filtering (if possible). If true, EC instances whose ECClasses are not in 
        /// the query's class selection will not be read.
        /// </summary>
        public virtual bool ClassFiltering
            {
            get { return m_classFiltering; }
            set 
                { 
                // The setter is ignored when no class dictionary was supplied. Without this,
                // turning filtering on would make AcceptableClass reject every class.
                if (null != m_acceptableClasses)
                    m_classFiltering = value; 
                }        
            }

        /// <summary>
        /// Gets if loading properties should be suppressed.
        /// </summary>
        public bool SuppressPropertiesLoad
            {
            // Loading is suppressed by the load-modifier bit, by an empty selection, or by the
            // setter. The setter can only add suppression, never cancel the other two causes.
            get { return m_suppressOptionalECProperties || (null != m_acceptableProperties && m_acceptableProperties.Count < 1) || m_suppressECProperties; }
            set { m_suppressECProperties = value; }
            }

        /// <summary>
        /// Gets if all properties shoulbe be loaded.
        /// </summary>
        public bool SelectAllProperties
            {
            get { return m_selectAllProperties; }
            set { m_selectAllProperties = value; }
            }

        public RelatedInstanceSelectCriteria RelatedCriteria
            {
            get { return m_relatedInstanceSelectCriteria; }
            set { m_relatedInstanceSelectCriteria = value; }
            }

        /// <summary>
        /// Gets names of the properties that should be loaded.
        /// </summary>
        public IList<string> SelectedPropertyNames
            {
            get
                {
                if (null == m_acceptableProperties)
                    return null;

                // Each call returns a new copy, so changing the result does not affect the filter.
                IList<string>   retVal = new List<string> (m_acceptableProperties.Count);
                foreach (string name in m_acceptableProperties.Keys)
                        retVal.Add(name);

                return retVal;
                }
            }
        #endregion

        #region IECDeserializationFilter implementation
        /// <summary>
        /// Returns whether or not that schema is acceptable.
        /// </summary>
        /// <param name="schema">The schema under consideration.</param>
        /// <returns>True if that schema is acceptable, false if it is not.</returns>
        public virtual bool AcceptableSchema (IECSchema schema)
            {
            if (null == schema)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schema"));

            // Without schema filtering, every non-null schema is accepted.
            if (!m_schemaFiltering)
                return true;

            // Only the presence of the key matters. The stored bool is never read.
            return m_acceptableSchemas.ContainsKey(schema);
            }

        /// <summary>
        /// Returns whether or not the provided class is acceptable.
        /// </summary>
        /// <param name="schema">The schema containing the candidate class.</param>
        /// <param name="className">The name of the candidate ECClass.</param>
        /// <returns>True if the class is acceptable, false if it is not.</returns>
        public virtual bool AcceptableClass (IECSchema schema, string className)
            {			
            // When filtering is on, a null schema or class name makes the key constructor throw.
            if (!m_classFiltering)
                return true;

            // In release builds the assertion is skipped, and a missing dictionary rejects every
            // class.
            byte    notNull = (byte)(null == m_acceptableClasses ? 0 : 1);

            Debug.Assert(notNull != (byte)0, "m_acceptableClasses should not be null!");
            if (null == m_acceptableClasses)
                return false;

            QualifiedECClassName	qualClassName = new QualifiedECClassName (schema, className);
            return m_acceptableClasses.ContainsKey (qualClassName);
            }

        /// <summary>
        /// Returns whether or not the provided value is acceptable.
        /// </summary>
        /// <param name="container">The container containing the provided class.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>True if the property is acceptable, false if it is not</returns>
        public virtual bool AcceptableProperty (IECNamedValueContainer container, string propertyName)
            {
            // This check comes first, so suppression overrides SelectAllProperties.
            if (SuppressPropertiesLoad)
                return false;

            IDictionary<string, bool>   acceptableProperties = m_acceptableProperties;
            // No selection, or SelectAllProperties, accepts every property.
            if (null == acceptableProperties || m_selectAllProperties)
                return true;

            return acceptableProperties.ContainsKey(propertyName);
            }

        public virtual int PropertyCount(IECClass ecClass)
            {
            if (SuppressPropertiesLoad)
                return 0;

            IDictionary<string, bool>   acceptableProperties = m_acceptableProperties;
            // With a selection, the result is the number of distinct selected names, whatever the
            // class actually declares. SelectAllProperties is not consulted.
            if (null != acceptableProperties)
                return acceptableProperties.Count;

            QualifiedECClassName    qualClassName = new QualifiedECClassName (ecClass.Schema, ecClass.Name);
            int                     count = 0;
            // The count is computed once for each schema and class-name pair, and later calls
            // reuse the cached value.
            if (! m_classesCountProperty.TryGetValue (qualClassName, out count))
                {
                count = ECClassHelper.CountECProperties(ecClass);
                m_classesCountProperty.Add (qualClassName, count);
                }

            return count;
            }
        #endregion
        }
    }
