using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation;
using Bentley.Properties;
using Bentley.Collections;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Mixin class for Strategy based Property Enablers
    /// Inherit from this class, in addition to the Strategy Class
    /// </summary>
    public abstract class StrategyAdapterForPropertyEnabler : BaseElementPropertyEnabler
        , Bentley.ECSystem.Extensibility.IEventHookHandler
        {
        /// <summary>
        /// Extended parameter key used to notify PersistenceStrategy whether it is being used in PropertyEnabler mode
        /// </summary>
        public static readonly string PROPERTY_ENABLER_MODE = "PropertyEnablerMode";

        /// <summary>
        /// Subclasses must override this property so as to specify which extension's strategy should be used in the Property Enabler
        /// </summary>
        protected abstract string ExtensionName { get; }
        /// <summary>
        /// Subclasses must override this property and return the display label that will be shown in the PropertyPane
        /// </summary>
        protected abstract string EnablerDisplayLabel { get; }

        /// <summary>
        /// The connection, extended parameters and strategy below are set together by
        /// OpenRepositoryConnection and cleared together when the cached connection closes.
        /// </summary>
        RepositoryConnectionService m_repositoryConnectionService = null;
        IExtendedParameters m_currentExtendedParameters = null;
        DgnRepositoryConnection m_dgnRepositoryConnection = null;
        PersistenceStrategy m_strategy = null;

        #region IEventHookHandler Members
        /// <summary>
        /// Returns a string array containing the list of applications to be matched with which EventCallback method is going to be called
        /// </summary>
        public virtual string[] ApplicationTypes
            {
            get
                {
                // Only repository events reach EventCallback, which still checks the application
                // name.
                return new string[] { Bentley.ECSystem.Repository.RepositoryEvent.APPLICATION };
                }
            }

        /// <summary>
        /// Handles the close connection events for the cached connection.
        /// </summary>
        /// <param name="application">Name of the calling application</param>
        /// <param name="hookCode">Event that is taking place</param>
        /// <param name="args"></param>
        /// <param name="returnCode"></param>
        /// <returns></returns>
        public virtual bool EventCallback ( string application, int hookCode, Object args, ref int returnCode )
            {
            if ( application == Bentley.ECSystem.Repository.RepositoryEvent.APPLICATION )
                {
                switch ( hookCode )
                    {
                    case ( int )Bentley.ECSystem.Repository.RepositoryEvent.CLOSE_CONNECTION_PRE_EVENT:
                        {
                        // The args for this hook code are expected to be a
                        // CloseConnectionPreEvent; any other type makes the cast throw.
                        Bentley.ECSystem.Repository.RepositoryConnection connection = ((Bentley.ECSystem.Repository.RepositoryConnectionEvent)((Bentley.ECSystem.Repository.CloseConnectionPreEvent)args)).RepositoryConnection;
                        if ( null != connection )
                            {
                            // Copy the field to a local so the null check and the comparison use
                            // the same reference.
                            DgnRepositoryConnection conOfInterest = m_dgnRepositoryConnection;
                            if ( null != conOfInterest  //Its our cached connection
                                && connection == conOfInterest.ECConnection )
                                {
                                // The cached fields are still set here, so subclass cleanup can
                                // still reach the connection and strategy.
                                CloseConnectionPreCleanUp();    //Just object level cleanup
                                }
                            }

                        break;
                        }
                    case ( int )Bentley.ECSystem.Repository.RepositoryEvent.CLOSE_CONNECTION_POST_EVENT:
                        {
                        Bentley.ECSystem.Repository.RepositoryConnection connection = ((Bentley.ECSystem.Repository.RepositoryConnectionEvent)((Bentley.ECSystem.Repository.CloseConnectionPostEvent)args)).RepositoryConnection;
                        if ( null != connection )
                            {
                            DgnRepositoryConnection conOfInterest = m_dgnRepositoryConnection;
                            if ( null != conOfInterest     //Its our cached connection
                                && connection == conOfInterest.ECConnection )
                                {
                                // Clearing these makes the next GetProperties call open a new
                                // connection and pick a strategy again.
                                m_currentExtendedParameters = null;
                                m_dgnRepositoryConnection = null;
                                m_strategy = null;
                                CloseConnectionPostCleanUp();  //Just object level cleanup
                                }
                            }
                        break;
                        }
                    default:
                        break;
                    }
                }
            // Always returns false and never changes returnCode.
            return false;
            }

            #endregion

        protected abstract void CloseConnectionPreCleanUp();   //Called before the cached connection is closed
        protected abstract void CloseConnectionPostCleanUp();  //Called after the cached connection is closed

        /// <summary>
        /// Name for the Enabler is the name of the class
        /// </summary>
        string EnablerName
            {
            get
                {
                // Uses the runtime type name, so each derived enabler gets a distinct name.
                return this.GetType ().Name;
                }
            }

        /// <summary>
        /// Remove any existing property enablers for the same enabler type
        /// A prior enabler may already exist if MicroStation started before this plugin was loaded
        /// </summary>
        void RemoveExistingPropertyEnablers ()
            {
            List<IPropertyEnabler> enablers = PropertyManager.Instance.ElementPropertyEnablers;
            for ( int i = 0; i < enablers.Count; ++i )
                {
                IElementPropertyEnabler enabler = enablers [ i ] as IElementPropertyEnabler;
                // Matches only the exact runtime type; enablers of a further derived or base type
                // are kept.
                if ( enabler.GetType () == this.GetType () )
                    {
                    PropertyManager.Instance.RemoveElementPropertyEnabler ( enabler );
                    }
                }
            }

        /// <summary>
        /// The setters ignore the value, so the name and label always come from the type and
        /// EnablerDisplayLabel.
        /// </summary>
        public override string Name { get { return EnablerName; } set { } }
        public override string DisplayLabel { get { return EnablerDisplayLabel; } set { } }

        /// <summary>
        /// Registers this enabler with the PropertyManager and hooks the repository events
        /// </summary>
        protected StrategyAdapterForPropertyEnabler ()
            : base ( null, null ) // the name and label come from the derived class: Name/DisplayLabel below
            {
            // Must run before AddElementPropertyEnabler, or this new instance would match its own
            // type and be removed.
            this.RemoveExistingPropertyEnablers ();
            PropertyManager.Instance.AddElementPropertyEnabler ( this );
            // GetProperties uses this service to check and open the connection, so it is obtained
            // before any event hook is registered.
            m_repositoryConnectionService = Bentley.ECSystem.Repository.RepositoryConnectionServiceFactory.GetService ();
            Bentley.ECSystem.Extensibility.EventHookManager.RegisterEventHook ( this );
            }

        /// <summary>
        /// Open a connection to the active model in Property Enabler Mode and cache its first registered strategy.
        /// </summary>
        protected virtual unsafe void OpenRepositoryConnection ()
            {
            // Each open uses a new session.
            var sessionInstance = SessionManager.CreateSession();

            // Targets the model that is active at open time; GetProperties keeps using it for as
            // long as the service reports it open.
            m_currentExtendedParameters = ExtendedParameters.Create ( DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr, new IntPtr ( MicroStationDgnPackage.Functions.mdlModelRef_getActive ()));
            // Limits the connection to the extension named by the derived class.
            m_currentExtendedParameters.Add ( "ExtensionsFilter", new String [] { ExtensionName } );
            // The key's presence marks PropertyEnabler mode; its value is null.
            m_currentExtendedParameters.Add ( PROPERTY_ENABLER_MODE, null );

            DgnECConnectionOptions connectionOptions = new DgnECConnectionOptions ();
            connectionOptions.ReferenceModelScope = ReferenceModelScopeOptions.ThisReferenceModel;
            string conLocation = Bentley.DGNECPlugin.DgnECPersistence.ConnectionLocation_DgnModelRefP_as_IntPtr;
            var connection = m_repositoryConnectionService.Open ( sessionInstance, DgnECPersistence.PluginID, conLocation, connectionOptions.ConnectionInfoObject, m_currentExtendedParameters );
            
            // If Open returns null, the cached connection and strategy keep their earlier values,
            // but the extended parameters have already been replaced.
            if ( null != connection )
                {
                var dgnConnection = Utils.GetDgnRepositoryConnection ( connection );
                m_dgnRepositoryConnection = dgnConnection;

                // Keeps the first non-null strategy. If every entry is null, m_strategy ends null;
                // if there are none, it keeps its earlier value.
                foreach ( var strategy in dgnConnection.RegisteredStrategies )
                    {
                    m_strategy = strategy;
                    if ( null != strategy )
                        break;
                    }
                }
            }

        /// <summary>
        /// Overrides BaseElementPropertyEnabler.GetProperties
        /// </summary>
        /// <param name="instanceList"></param>
        /// <param name="mstnElement"></param>
        /// <param name="categoryMask"></param>
        /// <returns></returns>
        public override PropertyStatus GetProperties ( ECInstanceList instanceList, Bentley.Internal.MicroStation.Elements.Element mstnElement, Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory categoryMask )
            {
            try
                {
                PropertyStatus status;
                DgnRepositoryConnection dgnConnection = null;

                dgnConnection = m_dgnRepositoryConnection;
                // Reopens when nothing is cached or the service reports the cached connection as
                // not open.
                if ( null == dgnConnection || ConnectionState.Open != m_repositoryConnectionService.GetState ( dgnConnection.ECConnection, m_currentExtendedParameters ) )
                    {
                    //Open the connection if it is not open yet
                    this.OpenRepositoryConnection ();
                    }

                // Opening can fail to produce a connection or a strategy; report failure instead
                // of traversing.
                if ( null == m_dgnRepositoryConnection )
                    {
                    return PropertyStatus.FAIL;
                    }
                if ( null == m_strategy )
                    {
                    return PropertyStatus.FAIL;
                    }

                // A new parameter set per call, again marking PropertyEnabler mode for the
                // strategy.
                IExtendedParameters extendedParams = ExtendedParameters.Create ( PROPERTY_ENABLER_MODE, null );
                unsafe
                    {
                    ElementArgs elementArgs = new ElementArgs ( m_dgnRepositoryConnection, (Bentley.Ustn.DgnModelRef*)mstnElement.DgnModelRefP, (Bentley.IElementRef*)mstnElement.ElemRef, null, extendedParams );
                    // instanceList is passed as the user object, so ECInstanceGatheringCallback
                    // adds each traversed instance to it.
                    m_strategy.TraverseECInstances ( elementArgs, ECInstanceGatheringCallback, null, Bentley.EC.Persistence.LoadModifiers.None, instanceList);
                    status = PropertyStatus.SUCCESS;
                    }
                return status;
                }
            catch ( Exception )
                {
                // Any exception from opening or traversing is reported as FAIL instead of being
                // rethrown.
                return PropertyStatus.FAIL;
                }
            }

        public override Bentley.ECObjects.Schema.IECSchema Schema
            {
            get
                {
                // Local copy so a connection-close event clearing the field cannot null it between
                // the check and the use.
                PersistenceStrategy s = m_strategy;
                if ( null != s )
                    {
                    // Returns only the first schema; null when there is no strategy or it handles
                    // no schemas.
                    foreach ( var schema in s.SchemasBeingHandled )
                        {
                        return schema;
                        }
                    }
                return null;
                }
            }

        /// <summary>
        /// Callback. Adds any instance that is passed to a list for display in the PropertyPane
        /// </summary>
        /// <param name="instanceArgs"></param>
        /// <param name="loadModifiers"></param>
        /// <param name="userObj"></param>
        /// <returns></returns>
        static bool ECInstanceGatheringCallback ( InstanceArgs instanceArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userObj )
            {
            // With a null user object, traversed instances are dropped.
            if ( null != userObj )
                {
                // Throws if the user object is not a List of IECInstance.
                System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> list = (System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>)userObj;
                list.Add ( instanceArgs.ECInstance );
                }
            return false;	//Never abort the traversal
            }
        }
    }
