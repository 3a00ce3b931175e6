using System.Collections.Generic;

using Bentley.Collections;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Transformation;

using Bentley.Exceptions;


namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Helper class that finds all the ModelHeader based IECInstances starting from the root node of a model's ECInstance XML string
    /// </summary>
    internal class ModelHeaderInstanceGatherer
    {
       #region private members
        private ECInstanceList m_instances; 
        private SchemaMap m_schemaMap;        
        /// <summary>
        /// Used as a set: each key and its value are the same source class name.
        /// </summary>
        private IDictionary<string, string> m_classFilter;
	    #endregion

        #region constructor
        public ModelHeaderInstanceGatherer (SchemaMap schemaMap, IECSchema sourceSchema)
        {
            m_instances = new ECInstanceList ();
            m_schemaMap = schemaMap;
            m_classFilter = new Dictionary<string, string> ();
			
            foreach (ClassMap classMap in schemaMap.ClassMaps.Values)
            {
                // Only class maps that need a transform and name a source class add to the filter.
                if (classMap.RequiresTransform && !string.IsNullOrEmpty (classMap.SourceClassName))
                {
                    IECClass sourceClass = sourceSchema.GetClass (classMap.SourceClassName);
                    // A source class that the source schema lacks throws instead of being skipped.
                    if (null == sourceClass)
                        throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (classMap.SourceClassName, sourceSchema.FullName));

                    // Custom attribute, struct and relationship classes never enter the filter.
                    // Two class maps with the same source class make Add throw.
                    if (!sourceClass.IsCustomAttribute && !sourceClass.IsStruct && !(sourceClass is IECRelationshipClass))
                        m_classFilter.Add (sourceClass.Name, sourceClass.Name);
                }
            }
		}

		#endregion
                
        #region callback implementation
        /// <summary>
        /// Callback used for filtering what IECInstances will be collected, this function in particular checks to make sure
        /// the ECInstance is a valid ModelHeader-based instance
        /// </summary>
        /// <param name="ecInstance"></param>
        /// <returns>false if we arent going to use this ecInstance else true</returns>
        public bool CollectModelHeaderInstancesCallback(IECInstance ecInstance, /* ignored */ object userObj)
        {
            // Only instances of the source schema are kept. With ClassMapOnly every class of that
            // schema passes, otherwise only classes in the filter.
            if (ecInstance.ClassDefinition.Schema.FullName == m_schemaMap.SourceSchemaFullName)            
                if ((MappingType.ClassMapOnly == m_schemaMap.MappingType) || m_classFilter.ContainsKey (ecInstance.ClassDefinition.Name))
                    m_instances.Add (ecInstance);

            return false; // doesn't matter what we return to GatheringDelegate, all IECInstances should be collected
        }

        /// <summary>
        /// Unused callback - always returns false
        /// </summary>
        public bool RejectUnresolvedModelHeaderInstancesCallback(string strXml, IECInstance ecInstance, /* ignored */ object userObj)
        {
            return false;
        }
        #endregion

        #region public properties
        public bool NoItemsToTraverse
        {
            get
            {
                // True whenever the filter is empty, even when the mapping type is ClassMapOnly.
                return (m_classFilter.Count > 0) ? false : true;
            }
        }
        public ECInstanceList Instances
        {
            get
            {
                return m_instances;
            }
        }
        #endregion
    }
}
