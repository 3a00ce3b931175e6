/*
 * Defines an overridable extension point that supplies persistence strategies for a DGN repository
 * connection. The base versions return null strategies and a null friendly name. Both
 * reference-event variants simply call GetPersistenceStrategies again, so a subclass that
 * overrides only that method also supplies strategies after a reference is attached or detached.
 */
namespace Bentley.DGNECPlugin
{
    using System;
    using Bentley.MicroStation;
    
    using Bentley.ECSystem;
    using Bentley.ECSystem.Repository;

    using Bentley.ECObjects;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;

    using Bentley.Collections;
    using System.Collections.Generic;

    using static Bentley.MicroStation.AddIn;

    public abstract class DgnECPluginExtension
    {
        virtual protected internal IEnumerable<PersistenceStrategy> GetPersistenceStrategies (DgnRepositoryConnection repositoryConnection)
        {
            return null;
        }

        virtual protected internal IEnumerable<PersistenceStrategy> GetUpdatedPersistenceStrategiesAfterReferenceAttachedEvent (DgnRepositoryConnection dgnRepositoryConnection, ReferenceAttachedEventArgs args)
        {
            return GetPersistenceStrategies (dgnRepositoryConnection);
        }
        virtual protected internal IEnumerable<PersistenceStrategy> GetUpdatedPersistenceStrategiesAfterReferenceDetachedEvent (DgnRepositoryConnection dgnRepositoryConnection, EventArgs args)
        {
            return GetPersistenceStrategies (dgnRepositoryConnection);
        }
        /// <summary>
        /// The body is empty, so a subclass overrides this only when it must act while a reference
        /// is being detached.
        /// </summary>
        virtual protected internal void OnReferenceDetaching (DgnRepositoryConnection dgnRepositoryConnection, ReferenceDetachedEventArgs args)
        {   
          
        }
        
        /// <summary>
        /// Null unless a subclass supplies a display name.
        /// </summary>
        public virtual String FriendlyName
        {
            get { return null; }
        }
    }
}
