using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Persistence;
using Bentley.Exceptions;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.MicroStation.InteropServices;
using Bentley.Logging;
using System.Collections;
using Bentley.Collections;
using Bentley.MicroStation;

namespace Bentley.DGNECPlugin
    {
    /// <summary>  Adds the related instances found while selecting all instances from the database to the owner's relationship collection.  </summary>
    public class CallbackForSelectingRelatedInstancesForSelectAllFromDatabase
        {
        public CallbackForSelectingRelatedInstancesForSelectAllFromDatabase (Dictionary <string, IECInstance> instancesDictionary, DgnRepositoryConnection connection, LoadModifiers loadModifiers)
            {
            m_instancesDictionary = instancesDictionary;
            m_connection = connection;
            m_loadModifiers = loadModifiers;
            m_dgnRepository = connection.DgnECRepository;
            }
        public unsafe Boolean Callback (RelationArgs relationArgs, ExtendedRelationshipData extendedRelationshipData, Object value)
            {
            DirectedRelationship relationship = relationArgs.Relationship;
            IECInstance          relatedInstance = null;
            
            // All the information we'll need to load the instance
            var    pEEh                = relationArgs.RelatedElementRef;
            var    connection          = relationArgs.DGNConnection;
            var    pDgnModelRef        = relationArgs.RelatedElementModel;
            string relatedLocalKey     = relationArgs.RelatedLocalKey;
            Bentley.Collections.IExtendedParameters   extendedParameters  = relationArgs.ExtendedParameters;

            IECRelationshipInstanceCollection relatedInstances = value as IECRelationshipInstanceCollection;
            if (null != pEEh)
                {
                string relatedInstanceId = Utils.CreateInstanceId (connection, pDgnModelRef, pEEh, relatedLocalKey);

                // Attempt to take the related instance from the list of instances to be loaded from the persistence DgnFile. 
                if (null != m_instancesDictionary && !m_instancesDictionary.TryGetValue (relatedInstanceId, out relatedInstance))
                    {
                    // If the related instance is not in our dictionary then we need to load it.

                    // Don't get the EC properties, we just want the instance id.
                    ElementKey relatedElementKey = new ElementKey (connection.RootDgnCache, pEEh, pDgnModelRef, relatedLocalKey);
                    IList<string> propertiesToSelect = null;
                    relatedInstance  = m_dgnRepository.LoadECInstanceForElementKey (m_connection, relatedElementKey, m_loadModifiers, propertiesToSelect, extendedParameters);
                    }

                if (null == relatedInstance)
                    {
                    if (DgnECRepository.Log.isSeverityEnabled (SEVERITY.LOG_ERROR))
                        DgnECRepository.Log.error ("RelatedInstance can't be loaded: " + relationship.RelationshipClass.Name + "-" + relatedInstanceId);
                    }
                else
                    {
                    string relationshipId = Utils.GetInstanceIdForRelationshipInstance ((relatedInstances.Owner).InstanceId, relatedInstance.InstanceId, relationship.RelationshipClass, relationship.RelatedDirection);
                    relatedInstances.Add (relationship.RelationshipClass, relationship.RelatedDirection, relatedInstance, relationshipId);
                    }

                } // ...if (null != pEEh)

            return false;
            }
        private Dictionary <String, IECInstance> m_instancesDictionary;
        private DgnRepositoryConnection       m_connection;
        private LoadModifiers                m_loadModifiers;
        private DgnECRepository               m_dgnRepository;
        };

    }
