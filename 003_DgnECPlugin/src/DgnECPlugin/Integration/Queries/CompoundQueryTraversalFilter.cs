using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The compound query traversal filter class
    /// </summary>
    internal class CompoundQueryTraversalFilter : IECDeserializationFilter
    {
        #region private fields
        /// <summary>
        /// Filters are tried in the order they were added, and the first one that matches wins.
        /// </summary>
        private List<QueryTraversalFilter>  m_filters;
        /// <summary>
        /// This is set by AcceptableClass and cleared by AcceptableSchema, so it is only meaningful
        /// between a successful class check and the property checks that follow it.
        /// </summary>
        private QueryTraversalFilter        m_activeFilter;
        #endregion

        #region constructors
        /// <summary>
        /// Initialize an instance of the class.
        /// </summary>
        public CompoundQueryTraversalFilter ()
            {
            m_filters	= new List<QueryTraversalFilter> ();
            }

        /// <summary>
        /// Add a QueryTraversalFilter to be applied when considering related classes.
        /// </summary>
        /// <param name="filter">The filter to apply.</param>
        public void AddFilter (QueryTraversalFilter filter)
            {
            m_filters.Add (filter);
            }
        #endregion

        #region public members
        /// <summary>
        /// This is null until AcceptableClass has accepted a class, and again after every accepted
        /// schema.
        /// </summary>
        public QueryTraversalFilter	ActiveFilter
            {
            get { return m_activeFilter; }
            }
        #endregion

        #region IECDeserializationFilter implementation
        /// <summary>
        /// Returns whether or not that schema is accepatble
        /// </summary>
        /// <param name="schema">The schema under consideration</param>
        /// <returns>True if that schema is acceptable, false if it is not</returns>
        public virtual bool AcceptableSchema (IECSchema schema)
            {
            if (null == schema)
                throw ThrowingPolicy.Apply (new System.ArgumentNullException("schema"));

            // The schema is accepted if any one filter accepts it. An empty filter list rejects
            // every schema.
            foreach (IECDeserializationFilter filter in m_filters)
                {
                if (filter.AcceptableSchema (schema))
                    {
                    // The active filter is cleared so the class check that follows starts with no
                    // filter chosen. This is what the assertion in AcceptableClass expects.
                    m_activeFilter	= null;
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Returns whether or not the provided class is acceptable.
        /// </summary>
        /// <param name="schema">The schema containing the candidate class</param>
        /// <param name="className">The name of the candidate ECClass</param>
        /// <returns>True if that class is acceptable, false if it is not</returns>
        public virtual bool AcceptableClass (IECSchema schema, string className)
            {
            // The expected order is AcceptableSchema, then AcceptableClass, then
            // AcceptableProperty. Two class checks without an accepted schema between them trip
            // this assertion.
            Utils.Assert (null == m_activeFilter);

            foreach (QueryTraversalFilter filter in m_filters)
                {
                if (filter.AcceptableClass (schema, className))
                    {
                    // Only the first accepting filter becomes active, so its property rules alone
                    // decide which properties are loaded.
                    m_activeFilter	= filter;
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Returns whether or not the provided property should be loaded.
        /// </summary>
        /// <param name="container">The container containing the provided property</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>True if the property is acceptable, false if it's not</returns>
        public virtual bool AcceptableProperty (IECNamedValueContainer container, string propertyName)
            {
            // If no filter is active, the call throws instead of accepting or rejecting every
            // property.
            QueryTraversalFilter	filter = m_activeFilter;
            if (null == filter)
                throw ThrowingPolicy.Apply (new ProgrammerException ("AcceptableProperty should not be called unless AcceptablClass succeded in finding a relevant active filter."));

            return filter.AcceptableProperty (container, propertyName);
            }
        #endregion
        }
    }
