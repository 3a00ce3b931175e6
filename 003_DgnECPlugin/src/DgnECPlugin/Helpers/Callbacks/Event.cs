/*
 * Bridges native change-tracking callbacks into the EventManager and refreshes open DGN repository
 * connections. Each change-track wrapper calls EventManager.GetInstance, discards the result, and
 * passes its arguments unchanged to the matching static EventManager handler.
 * InternalRefreshConnections walks every open connection. It can let listeners veto a connection
 * through a pre-refresh event, and then either forwards a reference-detach notice or fully
 * refreshes the connection through InternalRefreshConnection. One repository-refresh-complete
 * event follows when at least one connection was fully refreshed. DetachedEventTimerCallback runs
 * that refresh after a reference detach and reports any failure in the message center.
 */
namespace Bentley.DGNECPlugin
    {
    using System;
    using Bentley.ECSystem.Extensibility;
    using Bentley.ECSystem.Repository;
    using Bentley.ECSystem.Session;
    using Bentley.EC.Persistence.Query;
    using Bentley.Collections;
    using Bentley.Exceptions;
    using static Bentley.MicroStation.AddIn;

    internal static class EventCallbacks
        {
        /// <summary>
        /// Priority passed to Utils.MessageCenterShow when the refresh after a reference detach
        /// fails.
        /// </summary>
        private const int MessageCenterPriorityError = 10;

        /*==============================================================================================
            Fire before and after a change is being tracked for an element change
        ===============================================================================================*/
        internal static unsafe void ChangeTrackBeforeORAfterChangeCallback (msElementDescr* newDescr, msElementDescr* oldDescr,
                                                                          changeTrackInfo* undoInfoP, int* cantBeUndoneFlag)
            {
            // The returned instance is discarded; this call comes before the static handler here
            // and in every other change-track wrapper in this class.
            EventManager.GetInstance ();
            EventManager.ElementChangeCallback (newDescr, oldDescr, undoInfoP, cantBeUndoneFlag);
            }

        /*==============================================================================================
            Fire after an Element is operated upon by the change tracking undo/redo process.
        ===============================================================================================*/
        internal static unsafe void ChangeTrackAfterUndoRedoCallback (msElementDescr* afterUndoRedo, msElementDescr* beforeUndoRedo,
                                                                    CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source)
            {
            EventManager.GetInstance ();
            EventManager.ElementUndoRedoCallback (afterUndoRedo, beforeUndoRedo, action, isUndo, info, source);
            }

        /*==============================================================================================
            Fire before and after a change is being tracked for an xAttribute change
        ===============================================================================================*/
        internal static unsafe void ChangeTrackBeforeORAfterXAttributeChangeCallback (Bentley.Ustn.Element.XAttributeHandle* xAttr,
                                                                                    changeTrackInfo* undoInfoP, int* cantBeUndoneFlag)
            {
            EventManager.GetInstance ();
            EventManager.XAttributeChangeCallback (xAttr, undoInfoP, cantBeUndoneFlag);
            }

        /*==============================================================================================
            Fire after an XAttribute is operated upon by the change tracking undo/redo process.
        ===============================================================================================*/
        internal static unsafe void ChangeTrackAfterXAttributeUndoRedoCallback (Bentley.Ustn.Element.XAttributeHandle* xAttr,
                                                                              CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source)
            {
            EventManager.GetInstance ();
            EventManager.XAttributeUndoRedoCallback (xAttr, action, isUndo, info, source);
            }

        /*==============================================================================================
            Called at end of each "singleton" change.
        ===============================================================================================*/
        internal static void ChangeTrackMarkCallback ()
            {
            EventManager.GetInstance ();
            EventManager.ChangeTrackMark ();
            }

        /*==============================================================================================
            Called at end of change track undo/redo operations
        ===============================================================================================*/
        internal static void ChangeTrackUndoRedoFinishedCallback (int isUndo)
            {
            EventManager.GetInstance ();
            // The native flag is an int; any non-zero value becomes true and zero becomes false.
            EventManager.ChangeTrackUndoRedoFinished (isUndo != 0);
            }

        /// <summary>
        /// Refreshes one connection in a fixed order: the started event, the schema and strategy
        /// update, the rights flag, then the post event. Post-event listeners therefore run after
        /// the schemas are updated and the rights flag is stored.
        /// </summary>
        internal static void InternalRefreshConnection (RepositoryConnection connection, EventType eventType, EventArgs eventArgs)
            {
            EventManager.Log.debug (string.Format ("   Starting connection '{0}' refresh...", connection));

            EventManager.Log.debug ("       Triggering RefreshConnectionStartedEvent");
            RefreshConnectionStartedEvent connRefrStartedEvent = new RefreshConnectionStartedEvent (connection);
            connRefrStartedEvent.Trigger (false, EventHookManager.TriggerEventFlags.NONE);

            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
            // Schemas and persistence strategies are updated from the event that caused the
            // refresh; eventArgs can be null here, as when the detach timer drives the refresh.
            dgnConnection.UpdatePersistenceStrategiesAndSchemas (eventType, eventArgs);

            // Whether export is allowed is computed again on every refresh and written into the
            // connection's extended data as a RightsProtectedRepositoryConnectionAccessor.
            RightsProtectedRepositoryConnectionAccessor isConnectionRightsProtectedAccessor = new RightsProtectedRepositoryConnectionAccessor (Utils.IsExportAllowed (dgnConnection));
            NamedValueAccessor<RightsProtectedRepositoryConnectionAccessor, RightsProtectedRepositoryConnectionAccessor>.SetIn (connection.ExtendedDataValueSetter, isConnectionRightsProtectedAccessor);

            EventManager.Log.debug ("       Triggering RefreshConnectionPostEvent");
            RefreshConnectionPostEvent connRefrPostEvent = new RefreshConnectionPostEvent (connection);
            connRefrPostEvent.Trigger (false, EventHookManager.TriggerEventFlags.NONE);

            EventManager.Log.debug ("   Ending connection refresh...");
            }

        /// <summary>
        /// Refreshes each open connection unless a pre-refresh listener vetoes it. When
        /// triggerPreRefresh is false, query stays 0 and every connection is handled. Example:
        /// three connections whose pre-events return 0, 2 and 0 under a non-detach event type give
        /// this result: the first and third connections are refreshed, and the completion event
        /// fires once with the first refreshed connection's session.
        /// </summary>
        internal static void InternalRefreshConnections (bool triggerPreRefresh, EventType eventType, EventArgs eventArgs)
            {
            // The null filter asks the provider for all open connections; a null or empty result
            // ends the call without firing any event.
            System.Collections.Generic.ICollection<RepositoryConnection> openConns = DgnECRepositoryConnectionProvider.GetInstance ().GetAllOpenConnections (null);

            if (openConns == null || openConns.Count < 1)
                return;

            //Even if one connection is refreshed, we need to trigger EcRepository_RefreshComplete event
            //so that RepositoryConnection::Refresh() method can trigger ECRepositoryRefreshCompletedArg event.
            bool triggerRefreshCompleted = false;

            ECSession curSession = null;
            foreach (RepositoryConnection conn in openConns)
                {
                int query = 0;

                if (triggerPreRefresh)
                    {
                    //this event is to be thrown only when someone tried to refresh the connection using RepositoryConnection::Refresh
                    //and not when doing refresh on model unload etc
                    EventManager.Log.debug ("   Firing RefreshConnectionPreEvent event to see if anyone want to be refreshed..");

                    RefreshConnectionPreEvent connRefrPreEvent = new RefreshConnectionPreEvent (conn);

                    // With this flag, any non-zero listener result makes query non-zero, which
                    // skips this connection below.
                    query = connRefrPreEvent.Trigger (false, EventHookManager.TriggerEventFlags.RETURN_TRUE_UPON_FIRST_NON_ZERO_RETURN);

                    EventManager.Log.debug (string.Format ("   RefreshConnectionPreEvent event returned with {0}", query));
                    }

                if (0 == query)
                    {
                    switch (eventType)
                        {
                        // A reference detach only notifies the connection. It neither refreshes
                        // the connection nor sets triggerRefreshCompleted, so a pass made only of
                        // detaches fires no completion event.
                        case EventType.DetachReferenceEvent:
                            {
                            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (conn);

                            ReferenceDetachedEventArgs everr = eventArgs as ReferenceDetachedEventArgs;

                            // Args that are null or not ReferenceDetachedEventArgs leave this
                            // connection untouched.
                            if (everr != null)
                                dgnConnection.OnRefrenceDetaching (everr);

                            break;
                            }
                        default:
                            {
                            // Only the first refreshed connection's session is kept, and the
                            // completion event carries that single session.
                            if (curSession == null)
                                curSession = conn.Session;

                            triggerRefreshCompleted = true;
                            // The schema discovery flag is cleared before each connection's
                            // refresh, not once per pass.
                            Bentley.ECXAttributes.ECXAttributes.ClearSchemaDiscoveryCallFlag ();

                            InternalRefreshConnection (conn, eventType, eventArgs);
                            break;
                            }
                        }
                    }
                }

            if (triggerRefreshCompleted)
                {
                EventManager.Log.debug ("Triggering ECREPOSITORY_REFRESH_COMPLETE since atleast one of the open connection was asked to be refreshed");

                ECRepositoryRefreshCompletedArg ecRepoRefrCompArg = new ECRepositoryRefreshCompletedArg (curSession, DgnECPersistence.PluginID);
                // Fired once per pass, after the loop over all connections, tagged with the
                // plugin's ID.
                EventHookManager.TriggerEvent (PersistenceEvents.APPLICATION, 1, ecRepoRefrCompArg, false, EventHookManager.TriggerEventFlags.NONE);
                }
            }

        /// <summary>
        /// Uses AfterDetachReferenceEvent, which takes the default branch. Every open connection is
        /// therefore fully refreshed, with no pre-refresh event and null event args.
        /// </summary>
        internal static void DetachedEventTimerCallback ()
            {
            string errorString = null;
            try
                {
                EventManager.Log.trace ("DetachedEventTimerCallback - executing detached event timer function callback");
                InternalRefreshConnections (false, EventType.AfterDetachReferenceEvent, null);
                EventManager.Log.trace ("Ended execution of detached event timer function callback");
                }
            catch (Exception e)
                {
                HandlingPolicy.Apply ("Can not refresh DgnConnection after reference file was dettached!", e);

                errorString = e.Message;
                // The displayed text is the exception message extended with inner exception
                // messages.
                ExceptionPolicyConfiguration.AppendInnerExceptionMessage (ref errorString, e);

                // Nothing is rethrown in this method; the failure is shown with the localized
                // detach-error title and the collected message.
                Utils.MessageCenterShow (MessageCenterPriorityError, Resources.GetLocalizedString (LocalizedStrings.ErrorAfterReferenceGotDetachedMessage), errorString);
                }
            }
        }
    }
